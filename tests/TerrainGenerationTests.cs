// terraincomposer_save's resets, raw heightmap files, the start of a generation and applying
// what it generated, driven as the generator's window would.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using O = layer_output_enum;

/// <summary>
/// Each test builds tiles and a composer through these helpers, calls the methods the generator's
/// window calls, and reads the terrain data back.
/// </summary>
public class TerrainGenerationTests
{
    // 100 x 100 at x 200, z 300: heightmap 33, alphamaps and details 16.
    static Terrain Tile(int splats = 2, int details = 2)
    {
        TerrainData data = new TerrainData { heightmapResolution = 33, size = new Vector3(100, 50, 100) };
        data.splatPrototypes = new SplatPrototype[splats].Select(p => new SplatPrototype()).ToArray();
        data.alphamapResolution = 16;
        // Details use resolution 16 with 8 per patch. Splat and detail prototype counts are set
        // per tile so tests can make tiles disagree.
        data.SetDetailResolution(16, 8);
        data.detailPrototypes = new DetailPrototype[details].Select(p => new DetailPrototype()).ToArray();
        Terrain terrain = Terrain.CreateTerrainGameObject(data).GetComponent<Terrain>();
        terrain.transform.position = new Vector3(200, 0, 300);
        return terrain;
    }

    // The terrains' settings read and areas fitted, the layers cleared, the outputs chosen.
    static terraincomposer_save Composer(Terrain[] tiles, params O[] outputs)
    {
        terraincomposer_save tc = new GameObject("TerrainComposer").AddComponent<terraincomposer_save>();
        foreach (Terrain t in tiles)
        {
            tc.terrains.Add(new terrain_class { terrain = t });
            tc.get_terrain_settings(tc.terrains.Last(), "(all)");
            tc.setTerrainAreaMax(tc.terrains.Last());
        }
        // With no tiles, a blank terrain entry is added so terrains[0] exists for the tests that
        // read it.
        if (tiles.Length == 0) tc.terrains.Add(new terrain_class());
        tc.new_layers();
        tc.heightmap_output = outputs.Contains(O.heightmap);
        tc.splat_output = outputs.Contains(O.splat);
        tc.tree_output = outputs.Contains(O.tree);
        tc.grass_output = outputs.Contains(O.grass);
        return tc;
    }

    static layer_class Layer(terraincomposer_save tc, O output)
    {
        prelayer_class p = tc.prelayers[0];
        // The layer goes at the end of the first prelayer; the last flag is on only for heightmap
        // layers.
        tc.add_layer(p, p.layer.Count, output, 0, p.layer.Count, true, true, output == O.heightmap);
        return p.layer.Last();
    }

    [Fact]
    public void ResetAllOutputsFlattensClearsAndGivesTheFirstSplatTheWholeTerrain()
    {
        Fresh.Process();
        // The second tile has three splats and one detail layer, so the resets must follow each
        // tile's own counts.
        Terrain[] tiles = { Tile(), Tile(3, 1) };
        terraincomposer_save tc = Composer(tiles);
        foreach (TerrainData d in tiles.Select(t => t.terrainData))
        {
            d.SetHeights(0, 0, new float[,] { { 0.5f } });
            d.SetAlphamaps(0, 0, new float[1, 1, 2] { { { 0, 1 } } });
            d.treeInstances = new TreeInstance[3];
            // Each tile starts with height 0.5, all weight on the second splat, three trees and 7
            // in detail layer 0. Every reset below has something to undo.
            d.SetDetailLayer(0, 0, 0, new int[,] { { 7 } });
        }
        object_class placed = new object_class { placed = 4 };
        tree_class tree = new tree_class(tc, false) { placed = 5 };
        Layer(tc, O.@object).object_output.@object.Add(placed);
        Layer(tc, O.tree).tree_output.tree.Add(tree);
        Texture2D texture = new Texture2D(2, 2);

        tc.reset_all_outputs();
        tc.tree_placed_reset();
        tc.texture_fill_color(texture, Color.red);
        foreach (Terrain t in tiles)
        {
            Assert.Equal(new[] { 1f, 0f }, t.terrainData.GetAlphamaps(0, 0, 1, 1).Cast<float>().Take(2));
            // After the reset each tile has height 0, no trees and no detail, and has been flushed
            // once.
            Assert.Equal((0f, 0, 0, 1), (t.terrainData.GetHeight(0, 0), t.terrainData.treeInstances.Length, t.terrainData.GetDetailLayer(0, 0, 1, 1, 0)[0, 0], t.flushed));
        }
        // The placed counters are zeroed and the texture is all red, while its applied count stays
        // at 0.
        Assert.Equal((0, 0, Color.red, 0), (placed.placed, tree.placed, texture.GetPixel(1, 1), texture.applied));
    }

    // The good file is read and scaled over the terrain; the bad one (missing, or not x * y * 2
    // bytes) goes, with the filter or subfilter it was the only file of.
    [Theory]
    [InlineData(false, false, false)]
    [InlineData(true, false, false)]
    [InlineData(false, true, false)]
    [InlineData(true, true, false)]
    [InlineData(true, false, true)]
    [InlineData(true, true, true)]
    public void RawHeightmapsAreReadAndABadFileIsDroppedWithItsFilter(bool missing, bool inSubfilter, bool badFirst)
    {
        Fresh.Process();
        // The good file holds 3 x 3 samples of two bytes. The bad one has 10 bytes, or is never
        // written.
        string dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllBytes(Path.Combine(dir, "good"), new byte[3 * 3 * 2]);
        if (!missing) File.WriteAllBytes(Path.Combine(dir, "bad"), new byte[10]);
        terraincomposer_save tc = Composer(new[] { Tile() }, O.heightmap);
        foreach (string name in badFirst ? new[] { "bad", "good" } : new[] { "good", "bad" }) tc.raw_files.Add(new raw_file_class { file = Path.Combine(dir, name), resolution = new Vector2(3, 3) });
        layer_class layer = Layer(tc, O.heightmap);
        filter_class good = tc.filter[0];
        good.type = condition_type_enum.RawHeightmap;
        good.raw = new raw_class { file_index = { badFirst ? 1 : 0 } };
        if (inSubfilter) tc.add_subfilter(0, good.presubfilter);
        else tc.add_filter(1, layer.prefilter);
        // dynamic covers both filter_class and subfilter_class, which share the type and raw
        // fields set here.
        dynamic bad = inSubfilter ? tc.subfilter[0] : tc.filter[1];
        bad.type = condition_type_enum.RawHeightmap;
        bad.raw = new raw_class { file_index = { badFirst ? 0 : 1 } };

        Assert.Equal(1, tc.generate_begin());
        Assert.Equal(("good", true), (Path.GetFileName(tc.raw_files.Single().file), tc.raw_files[0].loaded));
        // 0.02 matches (3 - 1) sample steps over the 100-unit terrain, each way.
        Assert.Equal(new Vector2(0.02f, 0.02f), good.raw.conversion[0]);
        // Only the bad filter or subfilter is gone. good still reads the one remaining file,
        // whichever place it held in the list before.
        Assert.Equal((1, 0), (tc.filter.Count, good.presubfilter.subfilter_index.Count));
    }

    [Fact]
    public void RawFilesAreFoundDoubledCleanedAndReset()
    {
        Fresh.Process();
        terraincomposer_save tc = Composer(new[] { Tile() });
        foreach (string name in new[] { "a", "b", "c" }) tc.raw_files.Add(new raw_file_class { file = "/maps/" + name + ".raw" });
        tc.terrains[0].raw_file_index = 0;
        raw_class raw = new raw_class { file_index = { 2, 0, -1 } }, sub = new raw_class { file_index = { 2 } };
        tc.filter.Add(new filter_class { raw = raw });
        tc.subfilter.Add(new subfilter_class { raw = sub });
        // Files 0 and 2 are referenced by the terrain or a filter, file 1 by nothing. The lookup
        // ignores case, and an unknown file gives -1.
        Assert.Equal(new[] { true, false, true }, new[] { 0, 1, 2 }.Select(i => tc.loop_raw_file(i, true, false, false)));
        Assert.Equal((2, -1), (tc.check_raw_file_in_list("/MAPS/C.RAW"), tc.check_raw_file_in_list("/maps/d.raw")));

        // Cleaning drops the unused b and renumbers every reference: 2 becomes 1, while 0 and -1
        // stay.
        tc.clean_raw_file_list();
        Assert.Equal(new[] { "/maps/a.raw", "/maps/c.raw" }, tc.raw_files.Select(r => r.file));
        Assert.Equal(new[] { 1, 0, -1, 1 }, raw.file_index.Concat(sub.file_index));
        // Resetting file 1 sets every reference to it, in filters and subfilters alike, to -1.
        tc.reset_raw_file(1);
        Assert.Equal(new[] { -1, 0, -1, -1 }, raw.file_index.Concat(sub.file_index));

        auto_search_class search = new auto_search_class { format = "_x%x_y%y", digits = 3, start_x = 1, start_y = 2, path_full = "/maps/h_x001_y002.raw" };
        // With 3 digits and starts 1 and 2, the tile suffix is _x001_y002. What lies around it
        // becomes the filename and the extension.
        tc.strip_auto_search_file(search);
        Assert.Equal(("h", ".raw"), (search.filename, search.extension));
    }

    // The automatic step takes the finest output, the area moves onto the terrain and widens by
    // half a step. The terrain is found again by the name set_references kept.
    [Fact]
    public void AHeightmapExportHoldsTwoBytesForEverySampleOfTheLargestHeightmap()
    {
        Fresh.Process();
        terraincomposer_save tc = Composer(new[] { Tile() }, O.heightmap);
        tc.terrains[0].terrain.terrainData.heightmapResolution = 4097;
        (tc.button_export, tc.preterrain) = (true, tc.terrains[0]);
        tc.generate_terrain_start();
        // Two bytes for each of the 4097 x 4097 samples.
        Assert.Equal(4097 * 4097 * 2, tc.export_bytes.Length);
    }

    [Fact]
    public void GenerateBeginSizesTheBuffersSetsUpTheAreaAndStartsTheFirstTerrain()
    {
        Fresh.Process();
        terraincomposer_save tc = Composer(new[] { Tile() }, O.heightmap, O.splat, O.grass);
        Terrain tile = tc.terrains[0].terrain;
        tile.name = "Hills";
        // set_references keeps the tile's name, so restore_references can find the terrain again
        // by "Hills" after the reference is cleared.
        tc.set_references();
        // generate_begin removes the blank entry inserted ahead. One terrain remains, at index 0,
        // with index_old still 1.
        tc.terrains.Insert(0, new terrain_class());
        tc.terrains[1].terrain = null;
        tc.restore_references();
        tc.terrains[1].prearea.resolution_mode = resolution_mode_enum.automatic_step;
        tc.button_export = true;
        Layer(tc, O.heightmap);
        Layer(tc, O.splat);

        Assert.Equal(1, tc.generate_begin());
        terrain_class t = tc.terrains.Single();
        Assert.Equal((tile, 0, 1, t), (t.terrain, t.index, t.index_old, tc.preterrain));
        // The export holds two bytes per heightmap sample, 33 x 33 x 2.
        Assert.Equal((33, 33, 33 * 33 * 2, 33), (tc.heights.GetLength(0), tc.heights.GetLength(1), tc.export_bytes.Length, tc.export_texture.width));
        Assert.Equal((2, 2, 4, 2, 16), (t.splat.Length, t.splat_calc.Length, t.splat_layer.Length, t.grass.Length, tc.grass_detail[1].detail.GetLength(0)));
        Assert.Equal((resolution_mode_enum.Heightmap, new Vector2(3.125f, 3.125f), new Rect(0, 0, 100, 100)), (t.prearea.resolution_mode, t.prearea.step, t.prearea.area_old));
        // The terrain spans x 200..300 and z 300..400. Half the 3.125 step, 1.5625, is added past
        // max x and before min z.
        Assert.Equal(Rect.MinMaxRect(200, 298.4375f, 301.5625f, 400), t.prearea.area);
        // The prelayer starts at the area's top edge, z 400.
        Assert.Equal((t.prearea, 400f, true), (tc.prelayer.prearea, tc.prelayer.y, t.on_row));
        Assert.True(tc.heightmap_output);

        // This one skips the preparation pass and reads the heightmap layer found above.
        Assert.Equal(1, tc.GenerateHeightmapBegin());
        // GenerateHeightmapBegin also returns 1 and sets only_heightmap while heightmap_output
        // stays on.
        Assert.True(tc.only_heightmap && tc.heightmap_output);
    }

    /// <summary>
    /// "fewer splats" and "fewer details" fail at terrain 1, whose counts fall below terrain 0's.
    /// An inactive terrain returns -1 with preterrain left as it was.
    /// </summary>
    public static TheoryData<string, int, int> Codes => new TheoryData<string, int, int>
    {
        { "no terrain", -2, -1 }, { "no splat", -3, 0 }, { "one splat", -5, 0 }, { "fewer splats", -7, 1 },
        { "fewer details", -8, 1 }, { "inactive", -1, -1 }, { "no layers", -2, 0 }, { "tree map", 1, 0 },
    };

    // The code and the terrain left in preterrain (-1: untouched). Without layers a loaded tree map gives work.
    [Theory]
    [MemberData(nameof(Codes))]
    public void GenerateBeginChecksWhatItCanGenerate(string setup, int code, int preterrain)
    {
        Fresh.Process();
        Terrain[] tiles = setup == "no splat" ? new[] { Tile(0) } : setup == "one splat" ? new[] { Tile(1) } : setup == "fewer splats" ? new[] { Tile(3), Tile(2) }
            : setup == "fewer details" ? new[] { Tile(), Tile(2, 1) } : new[] { Tile() };
        // The output decides what each setup is checked against: grass for fewer details, trees
        // for no layers and tree map, splat otherwise.
        terraincomposer_save tc = Composer(tiles, setup == "fewer details" ? O.grass : setup == "no layers" || setup == "tree map" ? O.tree : O.splat);
        if (setup == "no terrain") tc.terrains[0].terrain = null;
        if (setup == "inactive") tc.terrains[0].active = false;
        if (setup == "tree map") tc.settings.treemap.Add(new treemap_class { map = new GameObject("Trees", typeof(save_trees)), load = true });
        else if (setup != "no layers") Layer(tc, O.splat);
        terrain_class before = tc.preterrain;

        Assert.Equal(code, tc.generate_begin());
        Assert.Same(preterrain < 0 ? before : tc.terrains[preterrain], tc.preterrain);
    }

    // An inactive mesh is dropped; the area is the bounds moved to the object, snapped inward to the object step.
    [Fact]
    public void MeshGenerationChecksItsLayersAndSnapsItsAreaToTheObjectStep()
    {
        Fresh.Process();
        terraincomposer_save tc = Composer(new Terrain[0]);
        // With no meshes the result is -1.
        Assert.Equal(-1, tc.generate_begin_mesh());
        foreach (bool active in new[] { false, true })
        {
            MeshFilter filter = new GameObject("Mesh").AddComponent<MeshFilter>();
            filter.transform.position = new Vector3(100, 0, 0);
            filter.mesh = new Mesh { vertices = new[] { new Vector3(5.3f, -2, 1), new Vector3(30, 8, 47) } };
            tc.meshes.Add(new mesh_class { gameObject = filter.gameObject, meshFilter = filter, mesh = filter.mesh, active = active });
        }
        tc.object_resolution = 4;
        Assert.Equal(-2, tc.generate_begin_mesh());
        // The inactive mesh is dropped, and -2 comes from having no layers yet. 10 is the vertex y
        // span from -2 to 8.
        Assert.Equal((1, 10f), (tc.meshes.Count, tc.meshes_heightscale));
        Layer(tc, O.@object);
        Assert.Equal(1, tc.generate_begin_mesh());
        // The bounds x 5.3..30 and z 1..47, moved by the object's x of 100, give x 105.3..130.
        // Snapped inward to steps of 4 they become 108..128 and 4..44, and the top z 44 is where
        // the prelayer starts.
        Assert.Equal((tc.meshes[0], Rect.MinMaxRect(108, 4, 128, 44), 44f), (tc.premesh, tc.prelayer.prearea.area, tc.prelayer.y));
    }

    // The trees from a saved tree map; heights, splat weights and grass as the generation loop leaves them.
    [Fact]
    public void TerrainApplyWritesHeightsSplatsGrassAndTreesAndSmooths()
    {
        Fresh.Process();
        Terrain tile = Tile();
        terraincomposer_save tc = Composer(new[] { tile, Tile() }, O.heightmap, O.splat, O.tree, O.grass);
        GameObject map = new GameObject("Trees");
        map.AddComponent<save_trees>().tree_save.Add(new tree_save_class { treeInstances = { new TreeInstance { widthScale = 1, heightScale = 2 } } });
        tc.settings.treemap.Add(new treemap_class { map = map, load = true, tree_param = { new tree_param_class { scale = 2, prototype = 1 } } });
        Layer(tc, O.heightmap);
        Assert.Equal(1, tc.generate_begin());

        tc.heights[16, 16] = 0.9f;
        // Splat map pixel (3, 4) lands in alphamap cell (3, 4): red to splat 0, green to splat 1.
        tc.preterrain.splat_alpha[0].SetPixel(3, 4, new Color(0.25f, 0.75f, 0, 0));
        tc.grass_detail[1].detail[2, 3] = 6;
        tc.smooth_command = true;
        tc.smooth_tool_layer_strength = 0.5f;
        tc.terrain_apply(tc.preterrain);

        // Smoothed by half toward the mean of the nine around: 0.9 -> 0.5, its neighbours 0 -> 0.05.
        float[,] h = tile.terrainData.GetHeights(15, 15, 2, 2);
        Assert.Equal((0.05, 0.5), (System.Math.Round(h[0, 0], 4), System.Math.Round(h[1, 1], 4)));
        Assert.Equal(new[] { 0.25f, 0.75f }, tile.terrainData.GetAlphamaps(3, 4, 1, 1).Cast<float>());
        Assert.Equal(0.75f, tc.get_terrain_alpha(tc.preterrain, 3, 4, 1));
        // The written detail moves into the terrain's layer 1, and the buffer cell is cleared to
        // 0.
        Assert.Equal((6, 0), (tile.terrainData.GetDetailLayer(0, 0, 16, 16, 1)[2, 3], tc.grass_detail[1].detail[2, 3]));
        TreeInstance tree = tile.terrainData.treeInstances.Single();
        // Tree map scale 2 doubles the saved width 1 and height 2. The prototype index comes from
        // tree_param.
        Assert.Equal((1, 2f, 4f, 1), (tree.prototypeIndex, tree.widthScale, tree.heightScale, tile.flushed));

        tc.terrains[1].active = false;
        tc.FlushTerrains();
        // FlushTerrains flushes the active tile a second time and skips the inactive one.
        Assert.Equal((2, 0), (tile.flushed, tc.terrains[1].terrain.flushed));
    }
}
