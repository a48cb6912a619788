// terraincomposer_save's filters on the values a generation holds (sources, curves, subfilters,
// blend modes), the colour and byte helpers, and generate_object placing objects over an area.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its own composer on a new GameObject and sets the public fields a generation
/// pass would hold. It then makes one call and reads the results back from those same fields.
/// </summary>
public class TerrainFilterObjectTests
{
	static terraincomposer_save Bare()
	{
		Fresh.Process();
		return new GameObject("TerrainComposer").AddComponent<terraincomposer_save>();
	}

	// A 100 x 50 x 100 terrain (heightmap 33: a step of 3.125) and one layer whose output is the
	// only one on; its filter, an Always at 0.2 unless typed, is returned.
	static terraincomposer_save Composer(layer_output_enum output, condition_type_enum type, out filter_class f)
	{
		terraincomposer_save tc = Bare();
		TerrainData data = new TerrainData { heightmapResolution = 33, size = new Vector3(100, 50, 100) };
		tc.terrains.Add(new terrain_class { terrain = Terrain.CreateTerrainGameObject(data).GetComponent<Terrain>() });
		tc.get_terrain_settings(tc.terrains[0], "(all)(fir)");
		tc.new_layers();
		tc.add_layer(tc.prelayers[0], 0, output, 0, 0, true, true, false);
		// Only the output under test is switched on. So Begin writes its heightmap sample only for
		// heightmap layers.
		tc.heightmap_output = output == layer_output_enum.heightmap;
		tc.object_output = output == layer_output_enum.@object;
		// f is the first entry of the composer's filter list once add_layer has run. An Always
		// filter yields curve_position as its input, so 0.2 is what an untyped filter gives.
		f = tc.filter[0];
		f.type = type;
		f.curve_position = 0.2f;
		return tc;
	}

	// generate_begin readies the buffers; then the sample the generation loop is at.
	static void Begin(terraincomposer_save tc)
	{
		// 1 is the code generate_begin returns when it can generate; any other code fails here.
		Assert.Equal(1, tc.generate_begin());
		tc.current_layer = tc.prelayers[0].layer[0];
		(tc.height, tc.degree, tc.normal) = (0.4f, 45, new Vector3(0.48f, 0.8f, -0.36f));
		(tc.heightmap_x, tc.heightmap_y, tc.layer_x, tc.layer_y) = (3, 5, 60, 30);
		// heights is indexed [y, x], so [5, 3] is the sample at heightmap_x 3, heightmap_y 5. Its
		// 0.25 is what the Current source and the blend tests read.
		if (tc.heightmap_output) tc.heights[5, 3] = 0.25f;
	}

	/// <summary>
	/// Steepness 45 gives 0.5, matching 45 / 90. precurve_z_left maps -1..0 onto 1..0, so the
	/// normal's z of -0.36 reads 0.36 through it, and the Direction total 1.64 equals 0.48 + 0.8 +
	/// 0.36.
	/// </summary>
	[Theory]
	[InlineData(filter_devices_enum.Generator, condition_type_enum.Elevation, 0.4f)]
	[InlineData(filter_devices_enum.Generator, condition_type_enum.Current, 0.25f)]
	[InlineData(filter_devices_enum.Generator, condition_type_enum.Always, 0.2f)]
	[InlineData(filter_devices_enum.Generator, condition_type_enum.Steepness, 0.5f)]
	[InlineData(filter_devices_enum.Generator, condition_type_enum.Direction, 1.64f)]
	[InlineData(filter_devices_enum.Math, condition_type_enum.Always, 1f)]
	public void EachSourceGivesTheInputOfTheSample(filter_devices_enum device, condition_type_enum type, float expected)
	{
		terraincomposer_save tc = Composer(layer_output_enum.heightmap, type, out filter_class f);
		f.device = device;
		f.precurve_z_left.curve = AnimationCurve.Linear(-1, 1, 0, 0);
		Begin(tc);
		tc.calc_filter_value(f, 30, 10 * Mathf.PI);
		Assert.Equal(expected, tc.filter_value, 4);
	}

	[Theory]
	[InlineData(condition_type_enum.Random, 0f, true)]
	[InlineData(condition_type_enum.RandomRange, 501f, true)]
	[InlineData(condition_type_enum.RandomRange, 500f, false)]
	public void RandomSourcesDrawFromTheSeededSequenceInsideTheirRange(condition_type_enum type, float random_range, bool drawn)
	{
		terraincomposer_save tc = Composer(layer_output_enum.heightmap, type, out filter_class f);
		(f.range_start, f.range_end) = (500, 900);
		Begin(tc);
		// With range_start 500, a random_range of 500 leaves the input at 0 while 501 draws a
		// number. The plain Random source draws whatever the range.
		tc.random_range = random_range;
		tc.calc_filter_value(f, 0, 0);
		// Reseeding with tc.seed replays the first number of the sequence, which equals the input
		// only if the filter drew exactly once.
		Random.seed = tc.seed;
		Assert.Equal(drawn ? Random.Range(0f, 1f) : 0f, tc.filter_input);
	}

	[Fact]
	public void ImageAndRawHeightmapSourcesReadTheirFilesAtTheSample()
	{
		terraincomposer_save tc = Composer(layer_output_enum.heightmap, condition_type_enum.Image, out filter_class f);
		Texture2D image = new Texture2D(4, 4);
		image.SetPixel(2, 1, new Color(0.5f, 0.4f, 0.3f));
		f.preimage.image.Add(image);
		// The pixel's colour lies between the two greys, given high bound first. The colour range
		// test below places this same colour at 0.5, the input expected here.
		f.preimage.precolor_range.color_range.Add(new color_range_class { color_start = new Color(0.6f, 0.6f, 0.6f), color_end = new Color(0.2f, 0.2f, 0.2f) });
		tc.add_filter(1, tc.prelayers[0].layer[0].prefilter);
		filter_class raw = tc.filter[1];
		raw.type = condition_type_enum.RawHeightmap;
		string path = Path.Combine(Path.GetTempPath(), "filter_raw_3x3.raw");
		// The 18 bytes are 3 x 3 samples of two bytes each. Only byte 15 is set, and the expected
		// 0xC000 / 65535 shows it is read as the high byte of one sample.
		byte[] bytes = new byte[18];
		bytes[15] = 0xC0;
		File.WriteAllBytes(path, bytes);
		tc.raw_files.Add(new raw_file_class { file = path, resolution = new Vector2(3, 3) });
		raw.raw.file_index.Add(0);
		Begin(tc);
		// The file is deleted before either sample is taken, so generate_begin must already have
		// read the raw values into memory.
		File.Delete(path);
		tc.calc_filter_value(f, 30, 60);
		Assert.Equal(0.5f, tc.filter_input, 4);
		(tc.layer_x, tc.layer_y) = (50, 100);
		tc.calc_filter_value(raw, 100, 50);
		Assert.Equal(0xC000 / 65535f, tc.filter_input, 5);
	}

	// A box on layer 8 at x, z 50, its top at y 20; the terrain is on layer 0.
	static void Box(float x, float width)
	{
		GameObject box = new GameObject("Box") { layer = 8 };
		box.transform.position = new Vector3(x, 10, 50);
		box.AddComponent<BoxCollider>().size = new Vector3(width, 20, width);
	}

	// The box stands over x 20..30.
	[Theory]
	[InlineData(raycast_mode_enum.Span, 22, 0f)]
	[InlineData(raycast_mode_enum.Span, 70, 1f)]
	[InlineData(raycast_mode_enum.Height, 22, 0.4f)]
	[InlineData(raycast_mode_enum.Height, 70, 0f)]
	public void RayCastSourceCastsThroughTheScene(raycast_mode_enum mode, float x, float expected)
	{
		terraincomposer_save tc = Composer(layer_output_enum.heightmap, condition_type_enum.RayCast, out filter_class f);
		Box(25, 10);
		(f.raycast_mode, f.cast_height, f.ray_direction, f.ray_length, f.layerMask) = (mode, 60, Vector3.down, 100, 1 << 8);
		Begin(tc);
		// A counter_y of 50 matches the box's z.
		tc.prelayer.counter_y = 50;
		tc.calc_filter_value(f, 50, x);
		Assert.Equal(expected, tc.filter_value, 4);
	}

	[Fact]
	public void CurvesShapeTheInputInTurnAndPerlinNoiseTurnsWithItsRotation()
	{
		terraincomposer_save tc = Composer(layer_output_enum.heightmap, condition_type_enum.Always, out filter_class f);
		// This curve turns the Always input 0.2 into 1 - 0.2 = 0.8. The Perlin entry then adds its
		// noise times that 0.8 and subtracts its constant 0.4.
		f.precurve_list.Add(new animation_curve_class { curve = AnimationCurve.Linear(0, 1, 1, 0) });
		animation_curve_class perlin = new animation_curve_class { type = curve_type_enum.Perlin, frequency = 0.05f, detail = 2, detail_strength = 0.5f, curve = AnimationCurve.Linear(0, 0.4f, 1, 0.4f) };
		f.precurve_list.Add(perlin);
		Begin(tc);
		tc.calc_filter_value(f, 30, 70);
		Assert.Equal(0.8f + tc.perlin_noise(70, 30, 0, 0, 0.05f, 2, 0.5f) * 0.8f - 0.4f, tc.filter_input, 5);
		(perlin.rotation, perlin.rotation_value) = (true, 90);
		tc.calc_filter_value(f, 30, 70);
		// With rotation on, the noise is read at the point calc_rotation_pixel returns for (70,
		// 30) turned by -90, not at (70, 30) itself.
		Vector2 turned = tc.calc_rotation_pixel(70, 30, 0, 0, -90);
		Assert.Equal(0.8f + tc.perlin_noise(turned.x, turned.y, 0, 0, 0.05f, 2, 0.5f) * 0.8f - 0.4f, tc.filter_input, 5);
	}

	// Elevation 0.4 and steepness 0.5 weigh an input of 0.8: multiplied, or built up from 0.
	[Theory]
	[InlineData(false, 0.16f)]
	[InlineData(true, 0.72f)]
	public void SubfiltersWeighTheFilterAndTheInputIsKeptPerColumn(bool build_up, float expected)
	{
		terraincomposer_save tc = Composer(layer_output_enum.heightmap, condition_type_enum.Always, out filter_class f);
		f.curve_position = 0.8f;
		// With sub_strength_set off, the subfilters multiply: 0.8 x 0.4 x 0.5 = 0.16. With it on,
		// each adds the input times its own value: 0.8 x 0.4 + 0.8 x 0.5 = 0.72.
		f.sub_strength_set = build_up;
		// last_value_declared makes the filter record its input 0.8 in last_value_x and
		// last_value_y. The column it came from goes in last_pos_x, which is 9 for this sample.
		f.last_value_declared = true;
		foreach (condition_type_enum type in new[] { condition_type_enum.Elevation, condition_type_enum.Steepness })
		{
			f.presubfilter.subfilter_index.Add(tc.subfilter.Count);
			tc.subfilter.Add(new subfilter_class { type = type });
		}
		Begin(tc);
		tc.calc_filter_value(f, 30, 30);
		Assert.Equal(expected, tc.filter_value, 5);
		Assert.Equal((9, 0.8f, 0.8f), (f.last_pos_x, f.last_value_y[9], f.last_value_x[0]));
	}

	// The value so far 0.5 and the heightmap sample 0.25; the input 0.2 at strength 0.5.
	[Theory]
	[InlineData(condition_output_enum.add, 0.6f)]
	[InlineData(condition_output_enum.subtract, 0.4f)]
	[InlineData(condition_output_enum.change, 0.35f)]
	[InlineData(condition_output_enum.change, 0.5f, 0.475f, change_mode_enum.Simple)]
	[InlineData(condition_output_enum.multiply, 0.05f)]
	[InlineData(condition_output_enum.divide, 5f)]
	[InlineData(condition_output_enum.average, 0.6f)]
	[InlineData(condition_output_enum.difference, 0.4f)]
	[InlineData(condition_output_enum.max, 0.5f)]
	[InlineData(condition_output_enum.min, 0.1f)]
	public void EachBlendMovesTheHeightByItsRule(condition_output_enum output, float value, float sample = 0.25f, change_mode_enum mode = change_mode_enum.Advanced)
	{
		terraincomposer_save tc = Composer(layer_output_enum.heightmap, condition_type_enum.Always, out filter_class f);
		(f.strength, f.output, f.change_mode) = (0.5f, output, mode);
		Begin(tc);
		tc.filter_value = 0.5f;
		tc.calc_filter_value(f, 0, 0);
		Assert.Equal(value, tc.filter_value, 5);
		Assert.Equal(sample, tc.heights[5, 3], 5);
	}

	// The first combine filter of a chain measures its move from the value it starts at.
	[Fact]
	public void ACombineFilterGathersOnlyItsOwnMove()
	{
		terraincomposer_save tc = Composer(layer_output_enum.heightmap, condition_type_enum.Always, out filter_class f);
		f.combine = true;
		Begin(tc);
		tc.filter_value = 0.5f;
		tc.calc_filter_value(f, 0, 0);
		// filter_combine holds 0.2 although filter_value entered at 0.5. So the combine total
		// leaves out the value the chain started from.
		Assert.Equal(0.2f, tc.filter_combine, 5);
	}

	// Colour channels 0.2, 0.4, 0.6 on a colour of 1; grass entries for prototypes 1 and 0 give
	// 0.5 and 0.25 on densities 2 and 4; an image splat map's red and green (0.5, 0.25) go to
	// splats 1 and 0, both at 1.
	[Theory]
	[InlineData(layer_output_enum.color, condition_output_enum.average, new[] { 1.2f, 1.4f, 1.6f })]
	[InlineData(layer_output_enum.color, condition_output_enum.difference, new[] { 0.8f, 0.6f, 0.4f })]
	[InlineData(layer_output_enum.grass, condition_output_enum.divide, new[] { 8f, 8f })]
	[InlineData(layer_output_enum.grass, condition_output_enum.difference, new[] { 1.75f, 3.5f })]
	[InlineData(layer_output_enum.splat, condition_output_enum.difference, new[] { 0.75f, 0.5f })]
	public void EachChannelAndEntryBlendsIntoItsOwnSlot(layer_output_enum output, condition_output_enum blend, float[] expected)
	{
		terraincomposer_save tc = Composer(output, condition_type_enum.Always, out filter_class f);
		layer_class layer = tc.prelayers[0].layer[0];
		f.output = blend;
		Begin(tc);
		terrain_class t = tc.preterrain;
		// result is the very array the blend writes into, so reading it after the call shows each
		// slot's new value.
		float[] result = t.color = new float[] { 1, 1, 1, 1 };
		if (output == layer_output_enum.color)
		{
			// The expected colour values are 1 plus each channel for average (1.2, 1.4, 1.6) and 1
			// minus it for difference (0.8, 0.6, 0.4).
			precolor_range_class range = layer.color_output.precolor_range[f.color_output_index];
			(range.curve_red, range.curve_green, range.curve_blue) = (AnimationCurve.Linear(0, 0.2f, 1, 0.2f), AnimationCurve.Linear(0, 0.4f, 1, 0.4f), AnimationCurve.Linear(0, 0.6f, 1, 0.6f));
		}
		foreach (float amount in new[] { 0.5f, 0.25f })
		{
			// The first grass entry targets prototype 1 with amount 0.5, the second targets
			// prototype 0 with 0.25. Divide gives 2 / 0.25 = 8 and 4 / 0.5 = 8. Difference gives 2
			// - 0.25 = 1.75 and 4 - 0.5 = 3.5.
			layer.grass_output.grass.Add(new grass_class { prototypeindex = layer.grass_output.grass.Count == 0 ? 1 : 0 });
			layer.grass_output.grass_calc.Add(0);
			layer.grass_output.curves.Add(new animation_curve_class { curve = AnimationCurve.Linear(0, amount, 1, amount) });
			// The splat entries map to splats 1 then 0. So red 0.5 leaves splat 1 at 1 - 0.5 =
			// 0.5, and green 0.25 leaves splat 0 at 1 - 0.25 = 0.75.
			layer.splat_output.splat.Add(layer.splat_output.splat.Count == 0 ? 1 : 0);
			layer.splat_output.splat_custom.Add(new splat_custom_class());
			layer.splat_output.curves.Add(new animation_curve_class());
		}
		if (output == layer_output_enum.grass) result = t.grass = new float[] { 2, 4 };
		if (output == layer_output_enum.splat)
		{
			(f.type, f.preimage.splatmap) = (condition_type_enum.Image, true);
			Texture2D image = new Texture2D(4, 4);
			image.SetPixel(2, 1, new Color(0.5f, 0.25f, 0, 0));
			f.preimage.image.Add(image);
			(result, t.splat_calc) = (t.splat = new float[] { 1, 1 }, new float[2]);
		}
		tc.calc_filter_value(f, 30, 60);
		for (int i = 0; i < expected.Length; i++) Assert.Equal(expected[i], result[i], 5);
	}

	[Theory]
	[InlineData(0.5f, 0.4f, 0.3f, 0.5f, true)]
	[InlineData(0.6f, 0.5f, 0.4f, 0.75f, true)]
	[InlineData(0.7f, 0.4f, 0.3f, 0f, false)]
	public void ColourRangesGivePlaceAndMembershipWithEitherBoundFirst(float r, float g, float b, float place, bool inside)
	{
		terraincomposer_save tc = Bare();
		Color high = new Color(0.6f, 0.6f, 0.6f), low = new Color(0.2f, 0.2f, 0.2f), color = new Color(r, g, b);
		// The expected places are (0.4 - 0.2) / 0.4 = 0.5 and (0.5 - 0.2) / 0.4 = 0.75, counted up
		// from the low bound even though it is passed second. A red of 0.7 lies above the high
		// bound, so that colour is outside and placed at 0.
		Assert.Equal(place, tc.calc_color_pos(color, high, low), 5);
		Assert.Equal(inside, tc.color_in_range(color, high, low));
		// Red spans 0.2..0.6 and green 0.2..1, so a pick must sit at the same fraction of both
		// spans. Blue has equal bounds and stays at 0.2, and alpha comes out as 1.
		Color pick = tc.random_color_from_range(low, new Color(0.6f, 1f, 0.2f));
		Assert.Equal((pick.r - 0.2f) / 0.4f, (pick.g - 0.2f) / 0.8f, 4);
		Assert.Equal((0.2f, 1f), (pick.b, pick.a));
	}

	[Theory]
	[InlineData(0.5f, 0, 127, 255)]
	[InlineData(1f, 0, 255, 255)]
	[InlineData(1193046 / 8388608f, 18, 52, 86)]
	public void HeightsSplitIntoBytes(float value, int hi2, int hi, int lo)
	{
		terraincomposer_save tc = Bare();
		// 0.5 x 65535 = 32767.5, kept as 32767 = 127 x 256 + 255, and 1 gives 65535, bytes 255 and
		// 255. The 24-bit case gives the bytes of value x 8388608 = 1193046 = 18 x 65536 + 52 x
		// 256 + 86.
		if (hi2 == 0) tc.convert_16to8_bit(value);
		else tc.convert_24to8_bit(value);
		Assert.Equal((hi2, hi, lo), (hi2 == 0 ? 0 : tc.byte_hi2, tc.byte_hi, tc.byte_lo));
	}

	// An object layer placing a rock every 10 units, its y and z scale following x.
	static object_class Rock(out terraincomposer_save tc)
	{
		tc = Composer(layer_output_enum.@object, condition_type_enum.Elevation, out filter_class f);
		object_output_class output = tc.prelayers[0].layer[0].object_output;
		tc.add_object(output, 0);
		output.@object[0].object1 = new GameObject("Rock");
		(output.@object[0].scale_start, output.@object[0].scale_end) = (new Vector3(1, 2, 1), new Vector3(3, 6, 3));
		(tc.terrains[0].prearea.resolution_mode, tc.terrains[0].prearea.object_resolution) = (resolution_mode_enum.Object, 10);
		tc.get_terrain_settings(tc.terrains[0], "(all)");
		return output.@object[0];
	}

	// The caller's loop, as the generate button runs it: each call's result in turn.
	static string Generate(terraincomposer_save tc)
	{
		Assert.Equal(1, tc.generate_begin());
		tc.generate = true;
		// Each generate_object result is appended as text, so the string records the return codes
		// in order until generate turns false.
		string results = "";
		while (tc.generate) results += tc.generate_object(tc.prelayer);
		return results;
	}

	// The terrain rises to 25 at x 100; rows of 5 a call; the last sample is x 100, z 0.
	[Fact]
	public void ObjectsArePlacedOnEverySampleInBatchesOfRowsAtTheirHeightWithLinkedScale()
	{
		object_class rock = Rock(out terraincomposer_save tc);
		rock.terrain_height = true;
		float[,] ramp = new float[33, 33];
		// Each row rises with x: column c holds c / 64. The last column is 32 / 64 = 0.5 of the
		// height 50, so 25 at x 100.
		for (int i = 0; i < 33 * 33; i++) ramp[i / 33, i % 33] = i % 33 / 64f;
		tc.terrains[0].terrain.terrainData.SetHeights(0, 0, ramp);
		tc.generate_speed = 4;
		// Eleven rows taken five at a time need three calls. The first two return 1 and the last,
		// which finishes, returns 2.
		Assert.Equal("112", Generate(tc));
		Assert.Equal((121, 121, true), (rock.placed, tc.prelayers[0].layer[0].object_output.placed, tc.generateDone));
		Assert.Equal(new Vector3(100, 25, 0), tc.position);
		// Scale runs from (1, 2, 1) to (3, 6, 3), so y stays twice x and z equals x.
		Assert.Equal((tc.scale.x * 2, tc.scale.x), (tc.scale.y, tc.scale.z));
		// A fixed x scale puts y and z at their start.
		(rock.scale_start, rock.scale_end) = (new Vector3(2, 2, 1), new Vector3(2, 6, 3));
		Generate(tc);
		Assert.Equal(new Vector3(2, 2, 1), tc.scale);
	}

	// The box covers the 3 x 3 samples of the area.
	[Theory]
	[InlineData(1 << 8, 20f)]
	[InlineData(1 << 9, 0f)]
	public void ARaycastObjectRestsOnWhatItsRayHitsOnItsLayers(int mask, float y)
	{
		object_class rock = Rock(out terraincomposer_save tc);
		Box(50, 30);
		(rock.raycast, rock.cast_height, rock.ray_direction, rock.ray_length, rock.layerMask) = (true, 100, Vector3.down, 200, mask);
		// The area 40..60 with step 10 samples 40, 50 and 60 each way: 9 points, all over the box
		// spanning 35..65. Mask 1 << 8 rests the rock on the box top at 20, while 1 << 9 hits
		// nothing, leaving it at 0.
		tc.terrains[0].prearea.area = new Rect(40, 40, 20, 20);
		Generate(tc);
		Assert.Equal(9, rock.placed);
		Assert.Equal(y, tc.position.y, 3);
	}

	// An 8 x 8 area owned by the rock, with an object layer of its own.
	static prelayer_class ChildArea(terraincomposer_save tc, object_class rock)
	{
		(rock.prelayer_created, rock.prelayer_index) = (true, 1);
		tc.settings.area_max = new Rect(-4, -4, 8, 8);
		// prelayer_index 1 points the rock at this second prelayer. area_max -4..4 is the extent
		// later scaled and moved onto the rock.
		tc.add_prelayer(true);
		prelayer_class area = tc.prelayers[1];
		area.prearea.active = true;
		tc.add_layer(area, 0, layer_output_enum.@object, 0, 0, true, true, false);
		tc.add_object(area.layer[0].object_output, 0);
		return area;
	}

	// The rock owns an 8 x 8 area about itself, turned with it by 90 degrees, where moss grows.
	[Fact]
	public void AnObjectOwningAnAreaScattersItsChildrenThereBeforeItsRowGoesOn()
	{
		object_class rock = Rock(out terraincomposer_save tc);
		rock.rotation_start = rock.rotation_end = new Vector3(0, 90, 0);
		prelayer_class area = ChildArea(tc, rock);
		object_class moss = area.layer[0].object_output.@object[0];
		moss.scale_end = new Vector3(2, 2, 2);
		tc.get_terrain_settings(tc.terrains[0], "(all)");
		Assert.Equal(1, tc.generate_begin());
		Assert.Equal(new[] { moss }, rock.object_child);
		// Return code 3 marks the descent: the first rock, at x 0 and z 100, hands generation over
		// to its own area.
		Assert.Equal(3, tc.generate_object(tc.prelayer));
		Vector3 s = tc.scale;
		Assert.Equal((area, new Vector3(0, 0, 100)), (tc.prelayer, tc.position));
		// The area is the 8 x 8 extent scaled by the rock's scale and centred on the rock at (0,
		// 100).
		Assert.Equal(new Rect(-4 * s.x, 100 - 4 * s.z, 8 * s.x, 8 * s.z), area.prearea.area);
		Assert.Equal((new Vector2(0, 100), true, 2.21f, 90f, 90f), (area.prearea.center, area.prearea.rotation_active, Mathf.Round(area.prearea.step.x * 100) / 100, Mathf.Round(area.prearea.rotation.y), Mathf.Round(moss.parent_rotation.y)));
		Assert.Same(rock.object1.transform, moss.parent);
		tc.generate_speed = 100;
		// With generate_speed 100, the whole child area fits into one call. It returns 2 and
		// control goes back to the first prelayer.
		Assert.Equal((2, tc.prelayers[0]), (tc.generate_object(tc.prelayer), tc.prelayer));
		Assert.InRange(moss.placed_prelayer, 1, 100);
		// The next rock along the row, at x 10, descends again, and the area's moss count starts
		// over at 0.
		Assert.Equal(3, tc.generate_object(tc.prelayer));
		Assert.Equal((new Vector3(10, 0, 100), 0), (tc.position, moss.placed_prelayer));
	}

	// Rocks (low) own an area, pebbles (high) do not: every sample still gets one of them.
	[Fact]
	public void RowsAfterADescentIntoAChildAreaStartAtTheirBeginning()
	{
		object_class rock = Rock(out terraincomposer_save tc);
		ChildArea(tc, rock);
		object_output_class output = tc.prelayers[0].layer[0].object_output;
		tc.add_object(output, 1);
		output.@object[1].object1 = new GameObject("Pebble");
		// calc_value recomputes how the objects share the value range now that the pebble is
		// there.
		output.object_value.calc_value();
		float[,] ramp = new float[33, 33];
		// Here column c holds c / 32, reaching full height at x 100.
		for (int i = 0; i < 33 * 33; i++) ramp[i / 33, i % 33] = i % 33 / 32f;
		tc.terrains[0].terrain.terrainData.SetHeights(0, 0, ramp);
		tc.get_terrain_settings(tc.terrains[0], "(all)");
		Generate(tc);
		// 55 rocks are 5 columns of 11 rows. The 121 total shows no sample of a row is lost after
		// a descent.
		Assert.Equal((55, 121), (rock.placed, output.placed));
	}

	// The other object at 0 keeps 2 (or 1) clear; the new one keeps 2 clear.
	[Theory]
	[InlineData(3f, 2f, true, -1)]
	[InlineData(1.5f, 2f, false, 0)]
	[InlineData(1.5f, 1f, true, 0)]
	public void AnObjectIsKeptUnlessTooCloseForBoth(float gap, float other, bool kept, int near)
	{
		terraincomposer_save tc = Bare();
		List<distance_class> placed = new List<distance_class> { new distance_class { min_distance = new Vector2(other, 0) } };
		(tc.object_info.position, tc.object_info.min_distance) = (new Vector3(gap, 0, 0), new Vector2(2, 0));
		Assert.Equal(kept, tc.check_object_distance(placed));
		// A kept object is appended, so the last entry is then its position; otherwise the old
		// object at 0 is still last.
		Assert.Equal(kept ? tc.object_info.position : Vector3.zero, placed[placed.Count - 1].position);
		// check_object_rotate returns -1 when no listed point is near. Otherwise it returns the
		// index of the near one, 0 here.
		Assert.Equal(near, tc.check_object_rotate(new List<Vector3> { Vector3.zero }, null, tc.object_info.position, 2, 2));
	}

	[Fact]
	public void SearchedObjectsBecomeTheOutputsObjectsAndPlacedOnesAreShownOnce()
	{
		terraincomposer_save tc = Bare();
		GameObject folder = new GameObject("Folder");
		foreach (string name in new[] { "Rock", "Rock", "Tree" }) new GameObject(name).transform.parent = folder.transform;
		GameObject second = folder.transform.GetChild(1).gameObject;
		object_output_class output = new object_output_class { search_object = folder.transform, search_erase_doubles = true };
		Assert.True(tc.set_auto_object(output));
		// With search_erase_doubles, the second Rock is left out of the list and destroyed, so
		// Unity's null comparison holds for it.
		Assert.Equal(new[] { "Rock", "Tree" }, output.@object.ConvertAll(o => o.object1.name));
		Assert.True(second == null);
		// set_auto_object returns false with no search folder, and also with a folder that has no
		// children.
		Assert.False(tc.set_auto_object(new object_output_class()));
		Assert.False(tc.set_auto_object(new object_output_class { search_object = new GameObject("Empty").transform }));
		GameObject hidden = new GameObject("Placed");
		hidden.SetActive(false);
		tc.placedObjects.Add(hidden);
		// object_apply activates every placed object and then empties placedObjects.
		tc.object_apply();
		Assert.True(hidden.activeSelf);
		Assert.Empty(tc.placedObjects);
	}
}
