/*
 * Tests for building, editing, grounding and driving waypoint routes. Each test builds a scene
 * with the Route, Point and Box helpers between Host.BeginScene and Host.EndScene. It then runs
 * frames, triggers or gizmo drawing through Host and checks names, positions, speeds and links.
 * Positions are compared with Near because transform math is floating point.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WaypointsTests
{
    static void Near(Vector3 expected, Vector3 actual)
    {
        // A tolerance of 0.001 units absorbs float error from rotation and normalisation, and the
        // message shows both vectors on failure.
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", got " + actual);
    }

    /// <summary>A scene being built: a route holder at holderAt with the waypoint prefab and a child
    /// point (Waypoint and trigger collider, as the prefab) at each position. EndScene is the test's.</summary>
    static Waypoints_Holder Route(Vector3 holderAt, params Vector3[] points)
    {
        Fresh.Process();
        GameObject prefab = Host.Prefab("Waypoint");
        prefab.AddComponent<Waypoint>();
        prefab.AddComponent<SphereCollider>().isTrigger = true;
        Host.BeginScene();
        Waypoints_Holder holder = new GameObject("Route").AddComponent<Waypoints_Holder>();
        holder.transform.position = holderAt;
        holder.wayinst = prefab;
        // Names run w1, w2 and so on, starting at one, the same scheme the first test expects the
        // holder to use for points it adds itself.
        holder.waypoints = points.Select((p, i) => Point(holder.transform, "w" + (i + 1), p)).ToArray();
        return holder;
    }

    static Waypoint Point(Transform parent, string name, Vector3 at)
    {
        // The point gets the same components as the prefab instead of being instantiated from it,
        // so the test sets its position directly.
        GameObject g = new GameObject(name, typeof(Waypoint), typeof(SphereCollider));
        g.GetComponent<SphereCollider>().isTrigger = true;
        g.transform.parent = parent;
        g.transform.position = at;
        return g.GetComponent<Waypoint>();
    }

    static Collider Box(Vector3 center, Vector3 size)
    {
        BoxCollider box = new GameObject("Ground").AddComponent<BoxCollider>();
        box.transform.position = center;
        box.size = size;
        return box;
    }

    [Fact]
    public void PointsAreAddedAtTheHolderTheLastPointOrAGivenPlaceAndAllDeleted()
    {
        Waypoints_Holder holder = Route(new Vector3(1, 2, 3));
        Host.EndScene();

        // On an empty route this places w1 at the holder. It is then moved and turned so the next
        // call has a distinct pose to copy.
        holder.addwaypoint(true);
        Waypoint w1 = holder.waypoints[0];
        w1.transform.position = new Vector3(10, 0, 0);
        w1.transform.rotation = Quaternion.Euler(0, 90, 0);
        // The asserts on waypoints[1] expect a point added from w1 to take w1's position and
        // rotation.
        w1.addWaypoint(false);
        // Unlike the call on w1, this one is expected to place the new point at the holder,
        // (1,2,3).
        holder.addwaypoint(true);
        // The new point is expected at the position passed in, here (7,8,9).
        holder.checkRay(new Vector3(7, 8, 9));

        Assert.Equal(new[] { "w1", "w2", "w3", "w4" }, holder.waypoints.Select(w => w.gameObject.name));
        Assert.All(holder.waypoints, w => Assert.Same(holder.transform, w.transform.parent));
        Assert.Equal(4, holder.transform.childCount);
        Near(new Vector3(10, 0, 0), holder.waypoints[1].transform.position);
        Assert.Equal(90f, holder.waypoints[1].transform.eulerAngles.y, 3);
        Near(new Vector3(1, 2, 3), holder.waypoints[2].transform.position);
        Near(new Vector3(7, 8, 9), holder.waypoints[3].transform.position);

        Waypoint[] made = holder.waypoints;
        holder.deleteallwaypoints();
        Assert.Empty(holder.waypoints);
        // Unity's overloaded == makes destroyed objects equal null, so this checks each point was
        // destroyed and not merely unlisted.
        Assert.All(made, w => Assert.True(w == null));
        Assert.Equal(0, holder.transform.childCount);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheFirstPointOfAnEmptyRouteIsAtTheHolderOrTheGivenPlace(bool byRay)
    {
        Waypoints_Holder holder = Route(new Vector3(1, 2, 3));
        Host.EndScene();

        // Both ways of adding must start numbering at w1 and parent the point to the holder.
        if (byRay) holder.checkRay(new Vector3(7, 8, 9)); else holder.addwaypoint(false);

        Waypoint w = Assert.Single(holder.waypoints);
        Assert.Equal("w1", w.gameObject.name);
        Assert.Same(holder.transform, w.transform.parent);
        Near(byRay ? new Vector3(7, 8, 9) : new Vector3(1, 2, 3), w.transform.position);
    }

    [Fact]
    public void GroundingDropsEachPointOntoTheColliderBelowAndLeavesAPointWithNothingBelow()
    {
        Waypoints_Holder holder = Route(Vector3.zero, new Vector3(0, 10, 0), new Vector3(20, 10, 0), new Vector3(80, 10, 0));
        // The top face is at y 0 and the box spans x from -50 to 50. So w1 lands at y 0, while w3
        // at x 80 has nothing below and keeps y 10.
        Box(new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        // The top is at 2 + 4/2 = 4, above the ground, so w2 stops on it at y 4 instead of 0.
        Box(new Vector3(20, 2, 0), new Vector3(4, 4, 4));
        Host.EndScene();

        holder.groundall();

        Near(new Vector3(0, 0, 0), holder.waypoints[0].transform.position);
        Near(new Vector3(20, 4, 0), holder.waypoints[1].transform.position);
        Near(new Vector3(80, 10, 0), holder.waypoints[2].transform.position);
    }

    [Fact]
    public void WithIncreasedSpeedEachFrameSetsTheBaseSpeedTimesTheFactor()
    {
        Waypoints_Holder holder = Route(Vector3.zero, Vector3.zero, Vector3.one);
        // w2 keeps its default base, which the asserts put at 100, since 100 x 1.5 = 150.
        holder.waypoints[0].percentspeed = 80;
        holder.useInreaseSpeed = true;
        holder.increaseX = 1.5f;
        Host.EndScene();

        // After three frames the value is still 80 x 1.5 = 120, not compounded, so each frame is
        // expected to recompute from the kept base.
        Host.Frames(3);
        Assert.Equal(new[] { 120f, 150f }, holder.waypoints.Select(w => w.percentspeed));
        // The new factor takes effect on the next frame: 80 x 2 = 160 and 100 x 2 = 200.
        holder.increaseX = 2;
        Host.Frame();
        Assert.Equal(new[] { 160f, 200f }, holder.waypoints.Select(w => w.percentspeed));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EachCheckPointsToTheNextAndTheLastToTheFirstOnlyOnACircle(bool circle)
    {
        Waypoints_Holder holder = Route(Vector3.zero, Vector3.zero, Vector3.one, Vector3.up);
        // The links are expected to be set once EndScene returns, with no frame run.
        AIChecks[] checks = holder.waypoints.Select(w => w.gameObject.AddComponent<AIChecks>()).ToArray();
        holder.checksMod = true;
        holder.circleChecks = circle;
        Host.EndScene();

        Assert.Same(checks[1], checks[0].nextId);
        Assert.Same(checks[2], checks[1].nextId);
        // Without a circle, the last check's nextId stays null.
        Assert.Same(circle ? checks[0] : null, checks[2].nextId);
    }

    [Fact]
    public void GizmosDrawTheEditMarkerTheRouteItsLoopAndThePointsInTheRouteColour()
    {
        Waypoints_Holder holder = Route(Vector3.zero, new Vector3(0, 0, 0), new Vector3(5, 0, 0), new Vector3(5, 0, 5));
        // Every gizmo switch is on, so each kind of mark is drawn.
        holder.EditMode = holder.showPoint = holder.showLines = holder.loopGizmos = holder.colorizeWaypoints = true;
        holder.nowPoint = new Vector3(1, 1, 1);
        holder.color = new Color(1, 0.5f, 0, 1);
        // A turn point with radius 2 is expected to draw a sphere of radius 6, three times its
        // radius.
        holder.waypoints[1].isTurn = true;
        holder.waypoints[1].radius = 2;
        Host.EndScene();

        var drawn = Host.DrawGizmos().ToList();
        // The expected order is the wire cube at nowPoint, then three lines for the looped
        // three-point route, then one mark per point, with turn point w2 drawn as a sphere instead
        // of a cube.
        Assert.Equal(new[] { "WireCube", "Line", "Line", "Line", "Cube", "Sphere", "Cube" }, drawn.Select(d => d.kind));
        Assert.Equal(Color.white, drawn[0].color);
        Near(holder.nowPoint, drawn[0].from);
        Near(new Vector3(5, 0, 5), drawn[1].to);
        Near(new Vector3(5, 0, 0), drawn[2].to);
        Assert.All(drawn.Skip(1).Where(d => d.kind != "Sphere"), d => Assert.Equal(holder.color, d.color));
        // (0.5, 0.75, 0) is the midpoint between the route colour (1, 0.5, 0) and pure green, so
        // the turn sphere is not drawn in the route colour.
        Assert.Equal(new Color(0.5f, 0.75f, 0, 1), drawn[5].color);
        Assert.Equal(6f, drawn[5].radius);
        Near(Vector3.one, drawn[4].size);

        // The array entry stays in place. The next draw is expected to show only the marker, one
        // line and the two remaining cubes.
        Object.Destroy(holder.waypoints[1].gameObject);
        drawn = Host.DrawGizmos().ToList();
        Assert.Equal(new[] { "WireCube", "Line", "Cube", "Cube" }, drawn.Select(d => d.kind));
    }

    /// <summary>
    /// Parents a trigger-sphere wayDiabler to a three-point route, then reports each point's
    /// collider entering it, so every caller starts with all three points inside.
    /// </summary>
    static (wayDiabler, Collider[]) Diabler()
    {
        Waypoints_Holder holder = Route(Vector3.zero, Vector3.zero, Vector3.one, Vector3.up);
        GameObject g = new GameObject("Diabler", typeof(SphereCollider), typeof(wayDiabler));
        g.GetComponent<SphereCollider>().isTrigger = true;
        g.transform.parent = holder.transform;
        Host.EndScene();
        Collider[] cols = holder.waypoints.Select(w => w.GetComponent<Collider>()).ToArray();
        foreach (Collider c in cols) Host.TriggerEnter(g, c);
        return (g.GetComponent<wayDiabler>(), cols);
    }

    [Fact]
    public void TheDiablerBlocksWaypointsInsideAndReleasesThemAllOnSpawn()
    {
        var (diabler, cols) = Diabler();
        Waypoint[] points = cols.Select(c => c.GetComponent<Waypoint>()).ToArray();
        // Points are listed in the order they entered.
        Assert.Equal(points, diabler.waypoints);
        Assert.All(points, w => Assert.True(w.disabledForSpawn));

        SphereCollider trigger = diabler.GetComponent<SphereCollider>();
        GameObject g = diabler.gameObject;
        // This call is expected to release every point, turn off the trigger, detach the object
        // from the holder and destroy it.
        diabler.EnablingWaypointsOnSpawn();

        Assert.All(points, w => Assert.False(w.disabledForSpawn));
        Assert.False(trigger.enabled);
        Assert.Null(g.transform.parent);
        Assert.True(g == null);
    }

    [Theory]
    [InlineData(new[] { 0 })]
    [InlineData(new[] { 2 })]
    [InlineData(new[] { 1, 0 })]
    [InlineData(new[] { 2, 0, 1 })]
    public void ALeavingWaypointIsReleasedAndTheOthersStayListedInOrder(int[] leaving)
    {
        var (diabler, cols) = Diabler();
        // Exits are sent in the given order; for example, {2, 0, 1} removes the last point, then
        // the first, then the middle one.
        foreach (int i in leaving) Host.TriggerExit(diabler.gameObject, cols[i]);

        Waypoint[] points = cols.Select(c => c.GetComponent<Waypoint>()).ToArray();
        // For example, leaving {1, 0} keeps only w3. The list must keep entry order, and count
        // must match its length.
        Waypoint[] staying = points.Where((w, i) => !leaving.Contains(i)).ToArray();
        Assert.Equal(staying, diabler.waypoints);
        Assert.Equal(staying.Length, diabler.count);
        // Only points still inside stay disabledForSpawn.
        Assert.All(points, w => Assert.Equal(staying.Contains(w), w.disabledForSpawn));
    }

    [Fact]
    public void SetMissionWayPutsTheCarOnTheGivenRouteAndWaypoint()
    {
        Fresh.Process();
        Host.BeginScene();
        Waypoints_Holder[] routes = { new GameObject("Route1").AddComponent<Waypoints_Holder>(), new GameObject("Route2").AddComponent<Waypoints_Holder>() };
        // SetMissionWay is expected to find its route in this wayholders list.
        new GameObject("QuavobexFastTraffisys").AddComponent<JalreviaFastTraffic>().wayholders = routes;
        GameObject car = new GameObject("Car", typeof(TrafficCar));
        SetMissionWay set = car.AddComponent<SetMissionWay>();
        // Both values count from one: wayhold 2 selects routes[1], and way 3 gives CurrentWayPoint
        // 2.
        set.wayhold = 2;
        set.way = 3;
        Host.EndScene();

        Assert.Same(routes[1], car.GetComponent<TrafficCar>().wayHolder);
        Assert.Equal(2, car.GetComponent<TrafficCar>().CurrentWayPoint);
    }

    [Fact]
    public void ACarSetOnARouteDrivesToEachWaypointAtItsScaledSpeedAndAfterTheLastToTheFirst()
    {
        Waypoints_Holder holder = Route(Vector3.zero, new Vector3(0, 0, 0), new Vector3(0, 0, 40), new Vector3(30, 0, 40));
        foreach (Waypoint w in holder.waypoints) w.changedist = 1.1f;
        // At 50% x 2, the leg to w2 runs at 100% of the car's speed of 10, so 10 units a second.
        holder.waypoints[1].percentspeed = 50;
        holder.useInreaseSpeed = true;
        holder.increaseX = 2;
        new GameObject("QuavobexFastTraffisys").AddComponent<JalreviaFastTraffic>().wayholders = new[] { holder };
        GameObject car = new GameObject("Car", typeof(TrafficCar));
        car.GetComponent<TrafficCar>().speed = 10;
        SetMissionWay set = car.AddComponent<SetMissionWay>();
        set.wayhold = 1;
        set.way = 1;
        Host.EndScene();
        TrafficCar driver = car.GetComponent<TrafficCar>();
        // The 20-second cap ends the loop if a point is never reached, so the test fails instead
        // of hanging.
        float Reach(int next) { while (driver.CurrentWayPoint != next && Time.time < 20) Host.Frame(); return Time.time; }

        // 39 units at 50% x 2 of 10 a second; the car turns to w3 and does 29 at 100% x 2.
        Assert.InRange(Reach(1), 0.01f, 0.03f);
        // 39 units at 10 a second gives 3.9 s. w1 is passed almost at once because the car starts
        // within changedist of it.
        Assert.InRange(Reach(2), 3.9f, 3.94f);
        // One frame after switching, the car has moved 0.4 toward w3 along (30, 0, 1), which is 20
        // units a second over a 0.02 s frame.
        Near(new Vector3(0, 0, 39) + new Vector3(30, 0, 1).normalized * 0.4f, car.transform.position);
        // 3.9 + 29 / 20 = 5.35 s, plus up to a couple of frame steps.
        Assert.InRange(Reach(0), 5.36f, 5.4f);
        Vector3 at = car.transform.position;
        Assert.InRange(Vector3.Distance(at, new Vector3(30, 0, 40)), 1f, 1.3f);
        // After wrapping to the first point, the car faces the origin, where w1 sits.
        Near(-at.normalized, car.transform.forward);
        Host.Frame();
        // One more frame moves the car 0.4 straight toward w1, again at 100% x 2 of 10.
        Near(at - at.normalized * 0.4f, car.transform.position);
    }
}
