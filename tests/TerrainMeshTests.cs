// terraincomposer_save's meshes: terrains turned into meshes whose normals match across tile
// borders, the slope from the heights around a point, meshes as a generation target, the capture
// of a mesh's edges into an image.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TerrainMeshTests
{
    /// <summary>
    /// Normalised heights for a 20-high terrain: 0.5 plus a wave of ±0.2 and small rises in x and
    /// z. Over the few tens of units these tests span, every value stays inside 0..1, and the
    /// normals change from vertex to vertex.
    /// </summary>
    static float Hill(float x, float z) { return 0.5f + 0.2f * Mathf.Sin(x * 0.3f) * Mathf.Cos(z * 0.2f) + 0.004f * x - 0.003f * z; }
    /// <summary>
    /// At the 20 height scale the world height rises 0.2 per unit along x and 0.4 along z. Across
    /// the −16..16 of a fitted 2 × 2 grid of 16-wide tiles it runs from 0.02 to 0.98.
    /// </summary>
    static float Plane(float x, float z) { return 0.5f + 0.01f * x + 0.02f * z; }
    /// <summary>
    /// The world height is (x + 16) / √3, a 30° slope. The +16 puts height 0 at x = −16, the left
    /// edge of a 2 × 2 grid of 16-wide tiles fitted around the origin. At x = 16 the normalised
    /// value is about 0.92.
    /// </summary>
    static float Rise30(float x, float z) { return (x + 16) / Mathf.Sqrt(3) / 20; }   // tan 30° = 1 / √3

    // n × n terrains of res² heights and size × 20 × size, fitted as tiles; heights from world x, z.
    static terraincomposer_save Tiles(int n, int res, float size, Func<float, float, float> height)
    {
        terraincomposer_save tc = new GameObject("TerrainComposer").AddComponent<terraincomposer_save>();
        for (int i = 0; i < n * n; i++)
        {
            TerrainData data = new TerrainData { heightmapResolution = res, size = new Vector3(size, 20, size) };
            Terrain terrain = Terrain.CreateTerrainGameObject(data).GetComponent<Terrain>();
            terrain.name = "Tile" + i;
            tc.terrains.Add(new terrain_class { terrain = terrain });
            // Each entry is read from its new terrain with the "(siz)" selection. The fit below
            // runs only once, after all n × n entries exist.
            tc.get_terrain_settings(tc.terrains[i], "(siz)");
        }
        // Heights are written only after the fit, because they are sampled from each terrain's
        // fitted world position.
        tc.fit_terrain_tiles(tc.terrains[0], true);
        foreach (terrain_class t in tc.terrains)
        {
            float[,] h = new float[res, res];
            Vector3 p = t.terrain.transform.position;
            for (int y = 0; y < res; y++)
                for (int x = 0; x < res; x++) h[y, x] = height(p.x + x * size / (res - 1), p.z + y * size / (res - 1));
            t.terrain.terrainData.SetHeights(0, 0, h);
        }
        return tc;
    }

    // The meshes that convert_terrains_to_mesh puts under its new parent, in the terrains' order.
    static MeshFilter[] Convert(terraincomposer_save tc)
    {
        // The returned text is checked exactly. Any other text means the conversion stopped with a
        // message, as in ConversionStopsWithAMessage.
        Assert.Equal("Converting 0 terrains to meshes done", tc.convert_terrains_to_mesh());
        GameObject parent = GameObject.Find("Terrains Mesh");
        // The parent is renamed so that a second Convert in the same test finds its own new parent
        // by name, not this one.
        parent.name = "Converted";
        return parent.GetComponentsInChildren<MeshFilter>();
    }

    // A 10 × 10 quad (two triangles) at position, its far x side raised by rise, with a collider.
    static GameObject Quad(string name, int layer, Vector3 position, float rise = 0)
    {
        GameObject g = new GameObject(name) { layer = layer };
        g.transform.position = position;
        Mesh mesh = new Mesh();
        // The corners sit at local x, z (0,0), (10,0), (0,10) and (10,10). The two corners at x =
        // 10 get height rise, so rise 10 makes a 45° ramp along x.
        mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(10, rise, 0), new Vector3(0, 0, 10), new Vector3(10, rise, 10) };
        // Both triangles wind so that RecalculateNormals points them up. For 0, 2, 1 the cross of
        // (0,0,10) and (10,0,0) is (0,100,0).
        mesh.triangles = new[] { 0, 2, 1, 1, 2, 3 };
        mesh.RecalculateNormals();
        g.AddComponent<MeshFilter>().mesh = mesh;
        // The collider shares this mesh, so what GetMeshHeightSlope hits is exactly this shape.
        g.AddComponent<MeshCollider>().sharedMesh = mesh;
        return g;
    }

    [Fact]
    public void TerrainBecomesAMeshOfItsHeightsUnderANewParent()
    {
        Fresh.Process();
        terraincomposer_save tc = Tiles(1, 5, 8, Hill);
        Terrain terrain = tc.terrains[0].terrain;
        MeshFilter filter = Convert(tc)[0];
        Mesh mesh = filter.mesh;

        Assert.Equal(("Tile0", "Converted"), (filter.name, filter.transform.parent.name));
        Assert.Equal(terrain.transform.position, filter.transform.position);
        Assert.Equal(25, mesh.vertices.Length);
        // The vertex index is x + z·5. Column 3, row 1 is index 8, at local (6, height, 2), with
        // the height the terrain reports there.
        Assert.Equal(new Vector3(2 * 3, terrain.terrainData.GetHeight(3, 1), 2 * 1), mesh.vertices[3 + 1 * 5]);
        // The uv is the grid index over 5, the resolution, giving 3/5 here and not the 3/4 a
        // division by the 4 cells would give.
        Assert.Equal(new Vector2(3 / 5f, 1 / 5f), mesh.uv[3 + 1 * 5]);
        // Cell (0,0) is split along the diagonal from vertex 1 to vertex 5 (column 0, row 1). Both
        // of its triangles share that edge.
        Assert.Equal(new[] { 1, 0, 5, 1, 5, 6 }, mesh.triangles.Take(6));
        // Indices are allocated for 25 quads of six each, but a 5 × 5 grid has only 4 × 4 = 16
        // cells. The 96 indices in use come first, and the rest stay 0, all on vertex 0.
        Assert.Equal(25 * 6, mesh.triangles.Length);
        Assert.All(mesh.triangles.Skip(16 * 6), i => Assert.Equal(0, i));
        Assert.Equal(25, mesh.normals.Length);
        Assert.Equal(25, mesh.tangents.Length);
        Assert.All(mesh.normals, n => Assert.True(n.y > 0.5f && Mathf.Abs(n.magnitude - 1) < 1e-5f));
    }

    [Fact]
    public void NormalsAtEveryBorderOfATwoByTwoGridEqualThoseOfOneLargerTerrain()
    {
        Fresh.Process();
        // One 32-unit terrain of 17 samples, and four 16-unit tiles of 9 samples. Both grids are 2
        // units apart and sample Hill over the same world square, so every tile vertex matches one
        // vertex of the large mesh.
        MeshFilter big = Convert(Tiles(1, 17, 32, Hill))[0];
        MeshFilter[] tiles = Convert(Tiles(2, 9, 16, Hill));
        Assert.Equal(4, tiles.Length);
        foreach (MeshFilter tile in tiles)
        {
            Vector3 cell = (tile.transform.position - big.transform.position) / 2;
            for (int i = 0; i < 81; i++)
            {
                // Tile vertex i sits at column i % 9 and row i / 9. Shifted by the tile's offset
                // of 0 or 8 steps, it indexes the 17-wide grid. For offset (8, 8), i = 10 gives j
                // = 9 + 9·17 = 162.
                int j = Mathf.RoundToInt(cell.x) + i % 9 + (Mathf.RoundToInt(cell.z) + i / 9) * 17;
                Assert.True((tile.mesh.normals[i] - big.mesh.normals[j]).magnitude < 1e-4f, tile.name + " vertex " + i + ": " + tile.mesh.normals[i] + " against " + big.mesh.normals[j]);
                Assert.True((tile.mesh.tangents[i] - big.mesh.tangents[j]).magnitude < 1e-4f, tile.name + " tangent " + i);
            }
        }
    }

    // On a plane rising 30 degrees along +x every vertex, inside a tile, at a border between tiles
    // or at an outer edge, has the upward normal and the tangent along the surface in +x with w -1;
    // an inactive tile is left out, and its neighbours' borders treat it as no tile.
    [Theory]
    [InlineData(-1)]
    [InlineData(0)]
    public void NormalsAndTangentsOfATiltedPlaneAreThePlanesOwn(int inactive)
    {
        Fresh.Process();
        terraincomposer_save tc = Tiles(2, 9, 16, Rise30);
        if (inactive >= 0) tc.terrains[inactive].active = false;
        MeshFilter[] tiles = Convert(tc);
        Assert.Equal(tc.terrains.Where(t => t.active).Select(t => t.name), tiles.Select(m => m.name));
        // The unit normal of a surface rising 30° along +x is (−sin 30°, cos 30°, 0). The tangent
        // on the next line is (cos 30°, sin 30°, 0) up the slope.
        Vector3 normal = new Vector3(-0.5f, Mathf.Sqrt(3) / 2, 0);
        Vector4 tangent = new Vector4(Mathf.Sqrt(3) / 2, 0.5f, 0, -1);
        foreach (MeshFilter tile in tiles)
            for (int i = 0; i < 81; i++)
            {
                Assert.True((tile.mesh.normals[i] - normal).magnitude < 1e-4f, tile.name + " normal " + i + ": " + tile.mesh.normals[i]);
                Assert.True((tile.mesh.tangents[i] - tangent).magnitude < 1e-4f, tile.name + " tangent " + i + ": " + tile.mesh.tangents[i]);
            }
    }

    [Fact]
    public void SlopeOfAPlaneIsItsAngle()
    {
        Fresh.Process();
        terraincomposer_save tc = Tiles(2, 9, 16, Rise30);
        // At local (8, 8) on tile 0, sampling 2 steps either side, the slope is Rise30's 30° to
        // one decimal place.
        Assert.Equal(30, tc.calc_terrain_angle(tc.terrains[0], 8, 8, 2), 1);
    }

    [Theory]
    [InlineData(false, 257, "Can only convert 33, 65 and 129 heightmap resolution at the moment")]
    [InlineData(false, 9, "Please activate at least 1 terrain")]
    [InlineData(true, 9, "All terrains must be assigned")]
    public void ConversionStopsWithAMessage(bool unassigned, int res, string message)
    {
        Fresh.Process();
        terraincomposer_save tc = Tiles(1, res, 16, Plane);
        // Only the 257 row keeps its terrain active. The third row adds an unassigned entry and
        // gets the assignment message, not the activity one, so that check comes first.
        tc.terrains[0].active = res > 129;   // inactive but for the resolution case
        if (unassigned) tc.terrains.Add(new terrain_class());
        Assert.Equal(message, tc.convert_terrains_to_mesh());
        Assert.Null(GameObject.Find("Terrains Mesh"));
    }

    // On a plane every point has one slope: across a border the samples come from the tile beside,
    // at an outer edge the sample box slides inward.
    [Theory]
    [InlineData(0, 0, 15, 8)]   // right
    [InlineData(0, 0, 8, 15)]   // top
    [InlineData(0, 0, 15, 15)]  // top right corner
    [InlineData(1, 1, 1, 8)]    // left
    [InlineData(1, 1, 8, 1)]    // bottom
    [InlineData(1, 1, 1, 1)]    // bottom left corner
    [InlineData(1, 0, 1, 15)]   // top left corner
    [InlineData(0, 1, 15, 1)]   // bottom right corner
    [InlineData(0, 0, 1, 1)]    // outer edges, no tile beyond
    [InlineData(1, 1, 15, 15)]  // outer edges, no tile beyond
    public void SlopeIsTheSameAcrossEveryTileEdge(int tile_x, int tile_z, float x, float y)
    {
        Fresh.Process();
        terraincomposer_save tc = Tiles(2, 9, 16, Plane);
        terrain_class tile = tc.terrains.Single(t => t.tile_x == tile_x && t.tile_z == tile_z);
        float inside = tc.calc_terrain_angle(tile, 8, 8, 2);

        // Expected: 4·2·0.6 = 4.8, times 101 is 484.8, rounded to 485, divided by 101 is about
        // 4.802, and over 8 that gives atan(0.600) ≈ 31.0°. Here 0.6 is the plane's two rises
        // added (0.2 + 0.4), and 8 is 2 steps of 2 units on either side of the point.
        Assert.Equal(Mathf.Atan(Mathf.Round(4 * 2 * 0.6f * 101) / 101 / 8) * tc.Rad2Deg, inside, 3);
        // Points 1 unit from an edge of a 16-wide tile (15 and 1) must give the centre's slope to
        // 3 places, whether the sample box crosses into a neighbour or slides inward.
        Assert.Equal(inside, tc.calc_terrain_angle(tile, x, y, 2), 3);
    }

    [Theory]
    [InlineData(42.5f, true, "42.50")]
    [InlineData(61.999f, true, "1:01.99")]
    [InlineData(125.37f, false, "2:05")]
    [InlineData(3600f, true, "60:00.00")]
    public void SecondsReadAsMinutesAndSeconds(float seconds, bool display_seconds, string text)
    {
        Fresh.Process();
        // 42.5 shows no minutes. 61.999 reads 1:01.99, so the hundredths are cut, not rounded.
        // Without display_seconds, 125.37 reads 2:05. 3600 reads 60:00.00, with no hours.
        Assert.Equal(text, new GameObject().AddComponent<terraincomposer_save>().sec_to_timeMin(seconds, display_seconds));
    }

    [Fact]
    public void MeshesOnTheLayerAreFoundMeasuredAndHitByARay()
    {
        Fresh.Process();
        terraincomposer_save tc = new GameObject("TerrainComposer").AddComponent<terraincomposer_save>();
        tc.meshes_layer = 8;
        // Ramp spans x 10..20 and z 20..30, rising from height 5 on its near side to 15 on its far
        // x side.
        GameObject ramp = Quad("Ramp", 8, new Vector3(10, 5, 20), 10);
        GameObject flat = Quad("Flat", 8, new Vector3(-30, 0, 0));
        Quad("Other", 9, new Vector3(50, 0, 50));

        tc.set_auto_mesh();
        Assert.Equal(new[] { "Ramp", "Flat" }, tc.meshes.Select(m => m.gameObject.name));
        Assert.Same(ramp.GetComponent<MeshCollider>(), tc.meshes[0].collider);
        tc.get_meshes_areas();
        tc.calc_total_mesh_area();
        Assert.Equal(new Rect(10, 20, 10, 10), tc.meshes[0].area);
        // The total area joins both layer-8 meshes. x runs from −30 (Flat) to 20 (Ramp's far
        // side), 50 wide, and z from 0 to 30, 30 deep.
        Assert.Equal(new Rect(-30, 0, 50, 30), tc.meshes_area.area);

        // (15, 25) is the centre of Ramp, halfway up its rise of 10, so the hit height is 5 + 5 =
        // 10.
        tc.GetMeshHeightSlope(tc.meshes[0], new Vector2(15, 25));
        Assert.True(tc.mesh_measure.hit);
        Assert.Equal(10, tc.mesh_measure.height, 4);
        // The expected value is built from √0.5, the up component of the 45° ramp's normal: 1 −
        // (0.707 − 0.5)·2 ≈ 0.586. It is not an angle in degrees.
        Assert.Equal(1 - (Mathf.Sqrt(0.5f) - 0.5f) * 2, tc.mesh_measure.degree, 4);
        Assert.Same(ramp.transform, tc.mesh_measure.transform);
        tc.GetMeshHeightSlope(tc.meshes[0], new Vector2(55, 55));   // over the mesh of another layer
        Assert.False(tc.mesh_measure.hit);
        tc.GetMeshHeightSlope(tc.meshes[0], new Vector2(500, 500)); // beyond every mesh
        Assert.False(tc.mesh_measure.hit);

        tc.meshes_active = false;
        // This sequence, with the second mesh set active by hand in the middle, leaves the first
        // mesh active and the second inactive. change_meshes_foldout(true) then opens both.
        tc.change_meshes_active(false);
        tc.meshes[1].active = true;
        tc.change_meshes_active(true);
        tc.change_meshes_foldout(true);
        Assert.Equal(new[] { (true, true), (false, true) }, tc.meshes.Select(m => (m.active, m.foldout)));

        // With object_search set, set_auto_mesh takes only Flat, even though Ramp is still on the
        // layer.
        tc.object_search = flat.transform;
        tc.set_auto_mesh();
        Assert.Same(flat, tc.meshes.Single().gameObject);
        // Clearing leaves one active entry with no object, not an empty list.
        tc.clear_meshes();
        Assert.True(tc.meshes.Single().active);
        Assert.Null(tc.meshes[0].gameObject);
    }

    [Fact]
    public void CaptureDrawsEveryTriangleEdgeClampedToTheImageAndKeepsTheScale()
    {
        Fresh.Process();
        terraincomposer_save tc = new GameObject("TerrainComposer").AddComponent<terraincomposer_save>();
        Assert.Equal(-1, tc.export_meshcapture());
        Assert.Null(tc.meshcapture_tool_image);

        tc.meshcapture_tool_object = Quad("Capture", 0, new Vector3(100, 3, 100));
        tc.meshcapture_tool_image_width = tc.meshcapture_tool_image_height = 32;
        tc.meshcapture_tool_scale = 2;
        // At 32 × 32 pixels and 2 pixels per unit, the 10-unit quad is 20 pixels wide, and the
        // export returns 1.
        Assert.Equal(1, tc.export_meshcapture());
        Texture2D image = tc.meshcapture_tool_image;
        // The quad spans pixels 16..36: its far edges clamp onto the image's last row and column.
        Color[] expected = { Color.white, Color.white, Color.white, Color.white, Color.white, Color.black, Color.black };
        (int x, int y)[] at = { (16, 20), (20, 16), (26, 26), (31, 24), (24, 31), (20, 20), (8, 8) };
        // Pixels on the near edges (x or y = 16), on the diagonal (x + y = 52) and on the clamped
        // far edges (x or y = 31) are white. (20, 20), inside a triangle, and (8, 8), outside the
        // quad, stay black.
        Assert.Equal(expected, at.Select(p => image.GetPixel(p.x, p.y)));
        Color scale = tc.convert_float_to_color(2);
        // The scale 2 is written into the alpha of pixels 0 to 3 of row 0, one channel of
        // convert_float_to_color(2) in each.
        Assert.Equal(new[] { scale.r, scale.g, scale.b, scale.a }, Enumerable.Range(0, 4).Select(x => image.GetPixel(x, 0).a));
        Assert.Equal(Color.black, image.GetPixel(0, 0) with { a = 1 });

        tc.meshcapture_tool_shadows = true;
        tc.meshcapture_tool_color = new Color(0.9f, 0.6f, 0.3f);
        tc.meshcapture_tool_save_scale = false;
        tc.export_meshcapture();
        Color shaded = tc.meshcapture_tool_image.GetPixel(16, 20);
        // With shadows on, an edge pixel reads a third of each channel of (0.9, 0.6, 0.3), to
        // three places.
        Assert.Equal((0.3f, 0.2f, 0.1f), (Mathf.Round(shaded.r * 1000) / 1000, Mathf.Round(shaded.g * 1000) / 1000, Mathf.Round(shaded.b * 1000) / 1000));
        // With save_scale off, no scale is written, and pixel (0, 0) keeps alpha 1.
        Assert.Equal(1, tc.meshcapture_tool_image.GetPixel(0, 0).a);
    }
}
