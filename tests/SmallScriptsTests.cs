/*
 * Checks small standalone scripts one at a time: the TC type lookup and the Separator attribute
 * through reflection, and the components testangle, testcam, SetRenderQueue, VehicleNitro,
 * TerrainNeighbors and SetArabicTextExample. Each component is added between Host.BeginScene and
 * Host.EndScene, then frames are run. Every test starts with Fresh.Process so no state leaks from
 * one to the next.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SmallScriptsTests
{
#pragma warning disable CS0649
	/// <summary>
	/// Its fields are never assigned and are only read through reflection, which is why the
	/// unassigned-field warning is turned off.
	/// </summary>
	class Separated
	{
		[Separator("Speed")] public float titled;
		[Separator] public float untitled;
	}

	[Fact]
	public void TypeCollectionListsSubclassesAndFindsOneByShortName()
	{
		Fresh.Process();
		// The base type itself is left out of its subtype list, and a name that is not among its
		// subclasses gives null.
		Type[] scripts = TC.GetAllSubTypes(typeof(MonoBehaviour));
		Assert.Contains(typeof(VehicleNitro), scripts);
		Assert.Contains(typeof(TerrainNeighbors), scripts);
		Assert.DoesNotContain(typeof(MonoBehaviour), scripts);
		Assert.Equal(typeof(testcam), TC.GetType(typeof(MonoBehaviour), "testcam"));
		Assert.Null(TC.GetType(typeof(MonoBehaviour), "Config"));
	}

	[Fact]
	public void SeparatorGivesTheFieldsHeaderTitleEmptyWithoutOne()
	{
		Fresh.Process();
		Assert.Equal("Speed", typeof(Separated).GetField("titled").GetCustomAttribute<SeparatorAttribute>().title);
		Assert.Equal("", typeof(Separated).GetField("untitled").GetCustomAttribute<SeparatorAttribute>().title);
	}

	[Fact]
	public void TestangleMeasuresTheAngleBetweenTwoPositionsEachUpdate()
	{
		Fresh.Process();
		Host.BeginScene();
		testangle probe = new GameObject("Probe").AddComponent<testangle>();
		probe.t1 = new GameObject("A").transform;
		probe.t2 = new GameObject("B").transform;
		// The angle is between the two positions taken as vectors: (1,0,0) and (1,1,0) give 45°,
		// and (1,0,0) and (-2,0,0) give 180°.
		probe.t1.position = new Vector3(1, 0, 0);
		probe.t2.position = new Vector3(1, 1, 0);
		Host.EndScene();
		Host.Frame();
		Assert.Equal(45f, probe.angleBetween, 3);
		probe.t2.position = new Vector3(-2, 0, 0);
		Host.Frame();
		Assert.Equal(180f, probe.angleBetween, 3);
	}

	[Fact]
	public void TestcamTurnsAStepTowardTheOffsetTargetEachFixedUpdate()
	{
		Fresh.Process();
		Host.BeginScene();
		testcam cam = new GameObject("Main Camera").AddComponent<testcam>();
		cam.target = new GameObject("Target").transform;
		cam.target.position = new Vector3(0, 0, 10);
		// The target (0,0,10) shifted by (10,0,-10) is (10,0,0), straight along +x, so the camera
		// turns toward a yaw of 90°; smooth 5 × 0.02 s gives the 10% step.
		cam.rotateView = new Vector3(10, 0, -10);
		cam.smooth = 5;
		Host.EndScene();
		Host.Frame(0.02f);
		// 10% of the way from facing +z to facing +x (the target shifted by rotateView).
		Assert.Equal(8.33f, cam.transform.eulerAngles.y, 1);
		// After 300 steps the turn has converged to 90°.
		Host.Frames(300, 0.02f);
		Assert.Equal(90f, cam.transform.eulerAngles.y, 2);
	}

	[Theory]
	[InlineData(3, new[] { 3100, 3200 }, new[] { 3100, 3200, 2000 })]
	[InlineData(1, new[] { 3100, 3200 }, new[] { 3100 })]
	[InlineData(2, null, new[] { 3000, 2000 })]
	public void SetRenderQueuePairsMaterialsAndQueuesByIndexInAwake(int materials, int[] queues, int[] expected)
	{
		Fresh.Process();
		Host.BeginScene();
		GameObject water = new GameObject("Water");
		MeshRenderer renderer = water.AddComponent<MeshRenderer>();
		renderer.materials = new Material[materials];
		for (int i = 0; i < materials; i++) renderer.materials[i] = new Material((Shader)null);
		SetRenderQueue script = water.AddComponent<SetRenderQueue>();
		// m_queues is private, so it is set by reflection before EndScene, where the queues are
		// applied. Extra materials get 2000, extra queues are ignored, and without the field the
		// defaults give 3000 and 2000.
		if (queues != null) typeof(SetRenderQueue).GetField("m_queues", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, queues);
		Host.EndScene();
		Assert.Equal(expected, Array.ConvertAll(renderer.materials, m => m.renderQueue));
	}

	[Theory]
	[InlineData(VehicleNitro.Mode.Impulse, 0f, 3, 10f)]
	[InlineData(VehicleNitro.Mode.Impulse, 49f, 1, 59f)]
	[InlineData(VehicleNitro.Mode.Impulse, 50f, 1, 50f)]
	[InlineData(VehicleNitro.Mode.Acceleration, 0f, 10, 2f)]
	[InlineData(VehicleNitro.Mode.Acceleration, 49.9f, 3, 50.1f)]
	public void VehicleNitroPushesForwardUnderTheCapWhileTheKeyIsDown(VehicleNitro.Mode mode, float speed, int heldFrames, float expected)
	{
		Fresh.Process();
		Host.BeginScene();
		GameObject car = new GameObject("Player");
		car.transform.rotation = Quaternion.Euler(0, 90, 0);
		Rigidbody body = car.AddComponent<Rigidbody>();
		body.velocity = new Vector3(speed, 0, 0);
		car.AddComponent<VehicleNitro>().mode = mode;
		Host.EndScene();
		Host.Frame();
		Input.Press(KeyCode.N);
		Host.Frames(heldFrames);
		Input.Release(KeyCode.N);
		Host.Frames(2);
		Assert.Equal(expected, body.velocity.x, 3);
		Assert.Equal(0f, body.velocity.z, 3);
	}

	[Fact]
	public void TerrainNeighborsLinksTheTileToItsNeighboursInStart()
	{
		Fresh.Process();
		Host.BeginScene();
		GameObject tile = new GameObject("Terrain");
		Terrain terrain = tile.AddComponent<Terrain>();
		TerrainNeighbors links = tile.AddComponent<TerrainNeighbors>();
		links.left = new GameObject("Left").AddComponent<Terrain>();
		links.top = new GameObject("Top").AddComponent<Terrain>();
		links.right = new GameObject("Right").AddComponent<Terrain>();
		links.bottom = new GameObject("Bottom").AddComponent<Terrain>();
		Host.EndScene();
		// The links are made in Start, so one frame must run before checking them.
		Host.Frame();
		Assert.Same(links.left, terrain.leftNeighbor);
		Assert.Same(links.top, terrain.topNeighbor);
		Assert.Same(links.right, terrain.rightNeighbor);
		Assert.Same(links.bottom, terrain.bottomNeighbor);
	}

	[Fact]
	public void SetArabicTextExampleShowsTheFixedTextWithTashkeelAndHinduDigits()
	{
		Fresh.Process();
		Host.BeginScene();
		GameObject label = new GameObject("Label");
		GUIText shown = label.AddComponent<GUIText>();
		SetArabicTextExample example = label.AddComponent<SetArabicTextExample>();
		example.text = "\u0633\u064E\u0644\u0627\u0645 12";
		example.tash = true;
		Host.EndScene();
		Host.Frame();
		// The letters come out in reverse order with the diacritic kept after its letter, and 12
		// becomes the two Hindu digits, in their order, placed first.
		Assert.Equal("\u0661\u0662 \u0645\u0627\u0644\u0633\u064E", shown.text);
	}
}
