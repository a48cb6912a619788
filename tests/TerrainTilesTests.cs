// terraincomposer_save's terrain tiles, their search, fitting, neighbours, settings and
// prototypes, called as the generator's window would.
using System.Linq;
using UnityEngine;
using Xunit;

public class TerrainTilesTests
{
    static terraincomposer_save Composer()
    {
        Fresh.Process();
        return new GameObject("TerrainComposer").AddComponent<terraincomposer_save>();
    }

    // A terrain the scene holds: 500 by 200 by 500, a 33 heightmap, its corner at world x, z.
    static Terrain SceneTerrain(string name, float x, float z)
    {
        // Each terrain is 500 wide and deep, so two placed 500 apart touch along one edge.
        TerrainData data = new TerrainData { heightmapResolution = 33, size = new Vector3(500, 200, 500) };
        Terrain terrain = Terrain.CreateTerrainGameObject(data).GetComponent<Terrain>();
        terrain.name = name;
        terrain.transform.position = new Vector3(x, 0, z);
        return terrain;
    }

    // Two scene terrains side by side, found by the search.
    static terraincomposer_save TwoTerrains()
    {
        terraincomposer_save tc = Composer();
        // The two terrains form row y0, at x −500 and x 0. Together they cover x −500..500 and z
        // −250..250.
        SceneTerrain("Terrain_x0_y0", -500, -250);
        SceneTerrain("Terrain_x1_y0", 0, -250);
        tc.AutoSearchTerrains();
        return tc;
    }

    // A grid made by create_terrain from a first entry of no size.
    static terraincomposer_save Grid(int x, int y)
    {
        terraincomposer_save tc = Composer();
        // No size is given, so the grid's terrains take the 1000 × 500 × 1000 checked below. The
        // one splat prototype reaches every terrain made.
        tc.terrains.Add(new terrain_class { heightmap_resolution = 33, splatmap_resolution = 16, detail_resolution = 32, heightmapPixelError = 7 });
        tc.terrains[0].splatPrototypes.Add(new splatPrototype_class { texture = new Texture2D(2, 2) });
        // The Vector2 gives the tile counts: x columns along world x, and y rows along world z.
        tc.create_terrain(tc.terrains[0], new Vector2(x, y));
        return tc;
    }

    [Fact]
    public void CreateTerrainBuildsTheGridFromTheFirstTerrainNamedAndPlacedByTile()
    {
        terraincomposer_save tc = Grid(3, 2);
        // In a 3 × 2 grid the index is x + z·3, so tile (2, 1) is entry 5 and is named after its
        // tile.
        Assert.Equal(("Terrain_x2_y1", 2f, 1f, 5), (tc.terrains[5].terrain.name, tc.terrains[5].tile_x, tc.terrains[5].tile_z, tc.terrains[5].index));
        // Three columns of 1000 centred on the origin start at −1500, −500 and 500. The two rows
        // start at z −1000 and 0.
        Assert.Equal(new[] { -1500f, -500f, 500f, -1500f, -500f, 500f }, tc.terrains.Select(t => t.terrain.transform.position.x));
        Assert.Equal(new[] { -1000f, -1000f, -1000f, 0f, 0f, 0f }, tc.terrains.Select(t => t.terrain.transform.position.z));
        Assert.All(tc.terrains.Select(t => t.terrain), t => Assert.Equal((new Vector3(1000, 500, 1000), 33, 16, 32, 1, 7f), (t.terrainData.size,
            t.terrainData.heightmapResolution, t.terrainData.alphamapResolution, t.terrainData.detailResolution, t.terrainData.splatPrototypes.Length, t.heightmapPixelError)));
        Assert.Equal(3000, tc.tile_resolution);
    }

    [Fact]
    public void OneTerrainIsMadeCentredAndTheListGrowsAndShrinksOneEntryAtATime()
    {
        terraincomposer_save tc = Composer();
        terrain_class first = new terrain_class { heightmap_resolution = 65, splatmap_resolution = 16, size = new Vector3(0, 300, 800) };
        tc.terrains.Add(first);
        tc.create_terrain2(first, 1, 1);
        Terrain made = first.terrain;
        // A size x of 0 becomes 1000 while y 300 and z 800 are kept. The terrain is centred, with
        // its corner at (−500, 0, −400).
        Assert.Equal(("Terrain1", 65, new Vector3(-500, 0, -400)), (made.name, made.terrainData.heightmapResolution, made.transform.position));
        Assert.Equal((new Vector3(1000, 300, 800), new Rect(0, 0, 1000, 800)), (made.terrainData.size, first.prearea.area));
        terrain_class twice = new terrain_class { terrain = made };
        tc.terrains.Add(twice);
        // The tuple is read left to right. terrains_check_double finds the second entry pointing
        // at the same terrain and clears it, so check_terrains_assigned then sees an entry with no
        // terrain.
        Assert.Equal((true, false, null), (tc.terrains_check_double(twice), tc.check_terrains_assigned(), twice.terrain));
        tc.terrains.Remove(twice);

        // Asking for 4 entries adds only one, which copies the first entry's size and heightmap
        // resolution.
        tc.set_terrain_length(4);
        Assert.Equal((2, first.size, 65f), (tc.terrains.Count, tc.terrains[1].size, tc.terrains[1].heightmap_resolution));
        // add_terrain adds one entry. The two erases at index 1 then leave the first entry alone.
        tc.add_terrain(2);
        tc.erase_terrain(1);
        tc.erase_terrain(1);
        Assert.Equal(new[] { first }, tc.terrains);
        // A new entry inserted at index 0 gets index 0 and an area as wide as tc.resolution. The
        // first entry's own area is untouched.
        tc.add_terrain(0);
        Assert.Equal((tc.resolution, 0, new Rect(0, 0, 1000, 800)), (tc.terrains[0].prearea.area.xMax, tc.terrains[0].index, first.prearea.area));
        tc.erase_terrain(0);
        // The list is never emptied: erasing the last entry leaves one entry with no terrain.
        tc.erase_terrain(0);
        Assert.Null(tc.terrains.Single().terrain);
        tc.clear_terrains();
        // clear_terrains leaves one entry of size 1000 × 500 × 1000 and sets the label text to
        // Terrain(1).
        Assert.Equal((new Vector3(1000, 500, 1000), "Terrain(1)"), (tc.terrains.Single().size, tc.terrain_text));
    }

    // A 2 x 2 grid of 1000 spans -1000..1000; each tile holds its lower edges, not its upper ones.
    [Theory]
    [InlineData(0f, -1f, 1, 0, 1)]
    [InlineData(-1f, 0f, 0, 1, 2)]
    [InlineData(999.9f, 999.9f, 1, 1, 3)]
    [InlineData(1000f, 0f, 2, 1, -1)]
    [InlineData(-1000.5f, -1f, -1, 0, -1)]
    public void TilesAreFoundByPlaceAndGridPositionUpToTheGridsEdges(float x, float z, int tile_x, int tile_z, int index)
    {
        terraincomposer_save tc = Grid(2, 2);
        tc.get_terrains_position();
        // x = 0 lies on the border between the columns and belongs to column 1. x = 1000 is past
        // the last column and −1000.5 is before the first, so both give −1.
        Assert.Equal(index, tc.find_terrain_by_position(new Vector3(x, 50, z)));
        Assert.Equal(index, tc.search_tile(tile_x, tile_z));
        if (index < 0) return;
        // x and y here are the grid's tile counts, 2 × 2. The two calls convert between entry
        // index and tile, with index = x + y·2.
        tile_class tiles = new tile_class { x = 2, y = 2 };
        tile_class tile = tc.calc_terrain_tile(index, tiles);
        Assert.Equal((tile_x, tile_z, index), (tile.x, tile.y, tc.calc_terrain_index2(tile, tiles)));
        Assert.Equal((index, index), (tc.find_terrain(tile_x, tile_z), tc.find_terrain_by_name(tc.terrains[index].terrain)));
    }

    [Fact]
    public void TheScenesTerrainsAreOrderedByTileAndAMissingTileIsNotFound()
    {
        terraincomposer_save tc = Composer();
        SceneTerrain("Terrain_x1_y0", 0, -500);
        SceneTerrain("Terrain_x0_y1", -500, 0);
        SceneTerrain("Terrain_x0_y0", -500, -500);
        tc.AutoSearchTerrains();
        string[] ordered = { "Terrain_x0_y0", "Terrain_x1_y0", "Terrain_x0_y1" };
        // The search orders by row, then by column within the row, wherever the terrains were
        // created.
        Assert.Equal(ordered, tc.terrains.Select(t => t.name));
        // The area is 1000 square from (−500, −500). The grid counts 2 × 2 tiles although only
        // three exist, and the empty tile (1, 1) is not found.
        Assert.Equal((new Rect(-500, -500, 1000, 1000), new Vector2(2, 2), -1), (tc.GetTerrainsArea(), tc.terrains[2].tiles, tc.search_tile(1, 1)));

        // find_terrain for the missing tile returns 0 and logs exactly one message about the
        // changed order.
        Assert.Equal(0, tc.find_terrain(1, 1));
        Assert.StartsWith("The order of the terrains has been changed!", Host.Logs.Single());
        tc.terrains.Reverse();
        // After the list is reversed, searching the tiles restores the row-then-column order and
        // each entry's tile.
        tc.AutoSearchTiles();
        Assert.Equal(ordered, tc.terrains.Select(t => t.name));
        Assert.Equal((1f, 0f), (tc.terrains[1].tile_x, tc.terrains[1].tile_z));
    }

    [Fact]
    public void NumberedTerrainsAreFittedInASquareAroundTheOriginAndOtherListsRefused()
    {
        terraincomposer_save tc = Composer();
        // Four numbered terrains sit 600 apart along x. Water is not numbered, and the list has
        // only four entries.
        for (int i = 1; i <= 4; i++) SceneTerrain("Terrain" + i, i * 600, 0);
        SceneTerrain("Water", 0, 0);
        tc.set_auto_terrain();
        Assert.Equal((1, true), (tc.fit_terrain_tiles(tc.terrains[0], true), tc.check_terrains_square()));
        // In list order Terrain1..4, the tiles are (0,1), (0,0), (1,1) and (1,0): column by
        // column, top row first.
        Assert.Equal(new[] { (0f, 1f), (0f, 0f), (1f, 1f), (1f, 0f) }, tc.terrains.Select(t => (t.tile_x, t.tile_z)));
        // The 500 tiles are moved to fill −500..500 around the origin, whatever their earlier
        // places.
        Assert.Equal(new[] { new Vector3(-500, 0, 0), new Vector3(-500, 0, -500), Vector3.zero, new Vector3(0, 0, -500) }, tc.terrains.Select(t => t.terrain.transform.position));
        tc.terrainTiles = new Vector2(3, 3);
        tc.calc_terrain_needed_tiles();
        // A 3 × 3 layout needs 9 terrains and 4 exist, so 5 more instances are needed.
        Assert.Equal((new Vector2(1, 1), 5), (tc.terrainInstances, tc.terrain_instances));

        tc.terrains.RemoveAt(3);
        // Three terrains make no square. fit returns −3 and resets every entry to tile (0, 0) in a
        // 1 × 1 grid.
        Assert.Equal((-3, false), (tc.fit_terrain_tiles(tc.terrains[0], true), tc.check_terrains_square()));
        Assert.All(tc.terrains, t => Assert.Equal((0f, 0f, new Vector2(1, 1)), (t.tile_x, t.tile_z, t.tiles)));
        tc.terrains.RemoveRange(1, 2);
        Assert.Equal(1, tc.fit_terrain_tiles(tc.terrains[0], true));
        // A lone 500 terrain is centred on the origin.
        Assert.Equal(new Vector3(-250, 0, -250), tc.terrains[0].terrain.transform.position);
    }

    [Fact]
    public void NeighboursAreLinkedByTileForTheTerrainsTheNeighbourListsAndTheSlope()
    {
        // Entries 0..3 are tiles (0,0), (1,0), (0,1) and (1,1). Entry 2 is above entry 0, and
        // entry 1 is to its right.
        terraincomposer_save tc = Grid(2, 2);
        Terrain[] t = tc.terrains.Select(p => p.terrain).ToArray();
        Host.Frame();
        Assert.Equal(new[] { null, t[2], t[1], null }, new[] { t[0].leftNeighbor, t[0].topNeighbor, t[0].rightNeighbor, t[0].bottomNeighbor });
        Assert.Equal(new[] { t[2], null, null, t[1] }, new[] { t[3].leftNeighbor, t[3].topNeighbor, t[3].rightNeighbor, t[3].bottomNeighbor });
        tc.set_neighbor2(-1);
        Assert.All(t, terrain => Assert.Null(terrain.GetComponent<TerrainNeighbors>()));

        tc.set_terrains_neighbor();
        // Neighbour values are entry indices, with −1 where the grid ends. self is the entry's own
        // index.
        Assert.Equal((-1, 1, 0), (tc.terrains[0].neighbor.left, tc.terrains[0].neighbor.right, tc.terrains[0].neighbor.self));
        Assert.Equal((2, -1, 3), (tc.terrains[3].neighbor.left, tc.terrains[3].neighbor.right, tc.terrains[3].neighbor.self));

        // Tile 1 raised by 100: tile 0's slope reaches into it at the right edge, not at the left.
        float[,] raised = new float[33, 33];
        // 0.2 of the 500 height scale is 100 units. It covers all of tile 1, including its left
        // column on the border shared with tile 0.
        for (int i = 0; i < 33 * 33; i++) raised[i / 33, i % 33] = 0.2f;
        t[1].terrainData.SetHeights(0, 0, raised);
        // At tile 0's right edge, x = 1000, one step either side spans 2 × 1000/32 = 62.5 units.
        // The right sample comes from tile 1, which is 100 higher, so the slope is atan(1.6) ≈
        // 58°.
        Assert.Equal(Mathf.Atan(100 / (1000f / 32 * 2)) * Mathf.Rad2Deg, tc.calc_terrain_angle(tc.terrains[0], 1000, 500, 1), 3);
        // At x = 0 there is no left neighbour, so the box slides inward over tile 0's flat heights
        // and the slope is 0.
        Assert.Equal(0, tc.calc_terrain_angle(tc.terrains[0], 0, 500, 1));
    }

    [Theory]
    [InlineData(0, 4097, 2048, 8, 32)]
    [InlineData(4, 257, 128, 128, 512)]
    [InlineData(7, 33, 16, 8, 4096)]
    public void ResolutionListsGiveTheirResolutions(int list, int heightmap, int splatmap, int per_patch, int import)
    {
        terraincomposer_save tc = Composer();
        terrain_class preterrain = new terrain_class { heightmap_resolution_list = list, splatmap_resolution_list = list, detail_resolution_per_patch_list = list };
        tc.set_terrain_resolution_from_list(preterrain);
        // The heightmap halves along the list, from 4097 at entry 0 through 257 at 4 to 33 at 7.
        // The splatmap reads 2048, 128 and 16, and the detail per patch reads 8, 128 and 8.
        Assert.Equal((heightmap, splatmap, per_patch), ((int)preterrain.heightmap_resolution, (int)preterrain.splatmap_resolution, (int)preterrain.detail_resolution_per_patch));
        // The import resolution runs the other way, from 32 at entry 0 to 4096 at entry 7.
        // get_import_resolution_to_list turns it back into the entry.
        Assert.Equal((import, list), (tc.set_import_resolution_from_list(list), tc.get_import_resolution_to_list(import)));
    }

    [Fact]
    public void SettingsOfOneTerrainGoToAllAndTheAreaStepFollows()
    {
        terraincomposer_save tc = TwoTerrains();
        terrain_class t0 = tc.terrains[0], t1 = tc.terrains[1];
        t0.size = new Vector3(800, 300, 800);
        t0.heightmap_resolution = 65; t0.splatmap_resolution = 32; t0.basemap_resolution = 64; t0.detail_resolution = 128; t0.detail_resolution_per_patch = 16;
        // Only the size and resolution settings are copied from t0 to every terrain.
        tc.set_all_terrain_settings(t0, "(siz)(res)");
        TerrainData data = t1.terrain.terrainData;
        // t1's area maximum follows its new 800 size. The conversion is 800 / 64 = 12.5 for 65
        // samples. 65 is list entry 6 in the halving list, where 257 is entry 4 and 33 is entry 7.
        Assert.Equal((new Vector3(800, 300, 800), 65, 32, 64, 128, 16, new Rect(0, 0, 800, 800), new Vector2(12.5f, 12.5f), 6), (data.size, data.heightmapResolution,
            data.alphamapResolution, data.baseMapResolution, data.detailResolution, data.detailResolutionPerPatch, t1.prearea.area_max, t1.heightmap_conversion, t1.heightmap_resolution_list));
        Assert.Equal(new Rect(0, 0, 800, 800), t1.prearea.area);

        tc.heightmap_output = false; tc.color_output = false;
        // With neither heightmap nor colour output, the step follows the detail map: 800 / 128 =
        // 6.25 units at resolution 128.
        tc.select_automatic_step_resolution(t0, t0.prearea);
        tc.set_area_resolution(t0, t0.prearea);
        Assert.Equal((resolution_mode_enum.Detailmap, new Vector2(6.25f, 6.25f), 128f), (t0.prearea.resolution_mode, t0.prearea.step, t0.prearea.resolution));
        t0.prearea.area = new Rect(100, 100, 200, 200);
        // The area, the step and the mode text are copied to the other terrain.
        tc.set_all_terrain_area(t0);
        Assert.Equal((t0.prearea.area, t0.prearea.step, "Detailmap"), (t1.prearea.area, t1.prearea.step, t1.prearea.resolution_mode_text));
        tc.setTerrainAreaMax(t1);
        // setTerrainAreaMax restores t1's full 800 square. For these 800 terrains the basemap
        // distance maximum is 1600.
        tc.set_basemap_max(true);
        Assert.Equal((new Rect(0, 0, 800, 800), 1600), (t1.prearea.area, tc.settings.editor_basemap_distance_max));

        // Render settings go to the terrains in the editor, and to a TerrainDetail on each at run time.
        t0.heightmapPixelError = 9; t0.treeDistance = 300;
        tc.set_terrain_pixelerror(t0, true);
        // The pixel error goes to all terrains (true) and the tree distance only to t0 (false), so
        // t1's terrain keeps 5000.
        tc.set_terrain_tree_distance(t0, false);
        Assert.Equal((9f, 5000f, 300f), (t1.terrain.heightmapPixelError, t1.terrain.treeDistance, t0.terrain.treeDistance));
        // With settings_editor off, the LOD goes to a TerrainDetail on t1, whose terrain keeps LOD
        // 0. t1's entry keeps pixel error 5, although its terrain now reads 9.
        t0.settings_editor = false;
        tc.get_terrain_parameter_settings(t0);
        t0.heightmapMaximumLOD = 2;
        tc.set_terrain_heightmap_lod(t0, true);
        Assert.Equal((2, 0, 5f), (t1.terrain.GetComponent<TerrainDetail>().heightmapMaximumLOD, t1.terrain.heightmapMaximumLOD, t1.heightmapPixelError));

        // The colour map's 2048 is finer than the heightmap's 65.
        (tc.heightmap_output, tc.color_output, tc.splat_output, tc.grass_output, tc.tree_output, tc.object_output) = (true, true, false, false, false, false);
        tc.select_automatic_step_resolution(t0, t0.prearea);
        Assert.Equal(resolution_mode_enum.Colormap, t0.prearea.resolution_mode);
    }

    [Fact]
    public void PrototypesOfOneTerrainAreCopiedToAllReadBackAndFlaggedWhenOutOfStep()
    {
        terraincomposer_save tc = TwoTerrains();
        terrain_class t0 = tc.terrains[0], t1 = tc.terrains[1];
        Texture2D a = new Texture2D(2, 2), b = new Texture2D(2, 2);
        t0.splatPrototypes.Add(new splatPrototype_class { texture = a, tileOffset = new Vector2(1, 2) });
        t0.splatPrototypes.Add(new splatPrototype_class { texture = b });
        t0.treePrototypes.Add(new treePrototype_class { prefab = new GameObject("Pine"), bendFactor = 0.3f });
        t0.detailPrototypes.Add(new detailPrototype_class { prototype = new GameObject("Bush"), usePrototypeMesh = true, maxWidth = 4 });
        t0.detailPrototypes.Add(new detailPrototype_class { prototypeTexture = new Texture2D(2, 2) });
        // t0's splat textures, trees and details go to every terrain, and the splat alpha maps are
        // then made for each terrain.
        tc.set_all_terrain_splat_textures(t0, true, true);
        tc.set_all_terrain_trees(t0);
        tc.set_all_terrain_details(t0);
        tc.assign_all_terrain_splat_alpha();
        Assert.Equal(new[] { (a, new Vector2(1, 2)), (b, Vector2.zero) }, t1.splatPrototypes.Select(p => (p.texture, p.tileOffset)));
        // The two splat textures take one alpha map.
        Assert.Equal(("Pine", 0.3f, 2, 1), (t1.treePrototypes.Single().prefab.name, t1.treePrototypes[0].bendFactor, t1.detailPrototypes.Count, t1.splat_alpha.Length));
        // A mesh detail is written 1 wider than stored and read back as a mesh.
        detailPrototype_class bush = t1.detailPrototypes[0];
        Assert.Equal(("Bush", true, 4f, 5f), (bush.prototype.name, bush.usePrototypeMesh, bush.maxWidth, t1.terrain.terrainData.detailPrototypes[0].maxWidth));
        Assert.Equal((true, true, true), (t1.splat_synchronous, t1.tree_synchronous, t1.detail_synchronous));

        // Three changes on t1 alone: its splats swapped, its terrain's trees removed and a stored
        // detail altered. Each check must flag t1 out of step while t0 stays in step.
        tc.swap_terrain_splat(t1, 0, 1);
        t1.terrain.terrainData.treePrototypes = new TreePrototype[0];
        t1.detailPrototypes[1].bendFactor = 0.9f;
        tc.check_synchronous_terrains_splat_textures();
        tc.check_synchronous_terrain_trees(t1);
        tc.check_synchronous_terrain_detail(t1);
        Assert.Equal((true, false, false, false), (t0.splat_synchronous, t1.splat_synchronous, t1.tree_synchronous, t1.detail_synchronous));
        // Copying t0's splats onto t1 puts it back in step.
        tc.copy_terrain_splats(t0, t1);
        tc.check_synchronous_terrain_splat_textures(t1);
        Assert.True(t1.splat_synchronous);
    }

    [Fact]
    public void PrototypesWithNothingToShowAreLeftOutAndSurplusStoredDetailsCut()
    {
        terraincomposer_save tc = TwoTerrains();
        terrain_class t0 = tc.terrains[0];
        GameObject pine = new GameObject("Pine"), bush = new GameObject("Bush");
        t0.treePrototypes.AddRange(new[] { new treePrototype_class(), new treePrototype_class { prefab = pine } });
        t0.detailPrototypes.AddRange(new[] { new detailPrototype_class(), new detailPrototype_class { prototype = bush, usePrototypeMesh = true, maxWidth = 4 } });
        // The tree with no prefab and the detail with no prototype are left out of the terrain's
        // data.
        tc.set_terrain_trees(t0);
        tc.set_terrain_details(t0);
        TerrainData data = t0.terrain.terrainData;
        Assert.Equal((pine, bush, 5f), (data.treePrototypes.Single().prefab, data.detailPrototypes.Single().prototype, data.detailPrototypes[0].maxWidth));
        // Three stored entries for the terrain's one: the first keeps its mesh flag, the rest go.
        t0.detailPrototypes.Clear();
        t0.detailPrototypes.AddRange(new[] { new detailPrototype_class { usePrototypeMesh = true }, new detailPrototype_class(), new detailPrototype_class() });
        // Reading back the terrain's one detail gives the bush with width 4 again.
        tc.get_terrain_details(t0);
        Assert.Equal((bush, 4f), (t0.detailPrototypes.Single().prototype, t0.detailPrototypes[0].maxWidth));
    }

    [Fact]
    public void TheColourMapTakesSplatSlotZeroAndTheLayersSplatIndicesShift()
    {
        terraincomposer_save tc = Composer();
        terrain_class t0 = new terrain_class { terrain = SceneTerrain("Terrain1", 0, 0) };
        tc.terrains.Add(t0);
        Texture2D a = new Texture2D(2, 2), map = new Texture2D(2, 2);
        t0.splatPrototypes.Add(new splatPrototype_class { texture = a });
        t0.colormap.texture = map;
        // One prelayer holds a splat layer and a colour layer. The splat layer points at slots 0
        // and 1, and only the second slot is active.
        tc.prelayers.Add(new prelayer_class(0, 0));
        layer_class layer = new layer_class { output = layer_output_enum.splat };
        tc.prelayers[0].layer.AddRange(new[] { layer, new layer_class { output = layer_output_enum.color } });
        splat_output_class splats = layer.splat_output;
        splats.splat.AddRange(new[] { 0, 1 });
        splats.splat_value.active.AddRange(new[] { false, true });

        // Turning the colour map on puts its texture in slot 0, at tile size 500 (the terrain's
        // size), ahead of a at 10. The layer's slots shift to 1 and 2, and both become active.
        tc.set_colormap(true, true);
        Assert.Equal(new[] { (map, new Vector2(500, 500)), (a, new Vector2(10, 10)) }, t0.terrain.terrainData.splatPrototypes.Select(p => (p.texture, p.tileSize)));
        Assert.Equal(new[] { 1, 2 }, splats.splat);
        Assert.Equal(new[] { true, true }, splats.splat_value.active);
        // Turning it off removes the map texture and shifts the slots back to 0 and 1. The entry
        // keeps its colour map texture.
        tc.set_colormap(false, false);
        Assert.Equal(new[] { a }, t0.terrain.terrainData.splatPrototypes.Select(s => s.texture));
        Assert.Equal(new[] { 0, 1 }, splats.splat);
        Assert.Same(map, t0.colormap.texture);

        // Only splat layers move. The splat layer's offset_middle equals its new offset, whose y
        // is at least 5, while the colour layer stays at zero.
        tc.randomize_layer_offset(layer_output_enum.splat, new Vector2(5, 10), 5);
        Assert.Equal((layer.offset, Vector2.zero, true), (layer.offset_middle, tc.prelayers[0].layer[1].offset, layer.offset.y >= 5));
    }

    [Fact]
    public void SavedTreeAndGrassMapsAreLoadedForTheTerrainFound()
    {
        terraincomposer_save tc = Composer();
        terrain_class t0 = new terrain_class { terrain = SceneTerrain("Terrain1", 0, 0) };
        tc.terrains.Add(t0);
        TerrainData data = t0.terrain.terrainData;
        // A 1 × 1 array sets only sample (0, 0) to 0.5.
        data.SetHeights(0, 0, new float[,] { { 0.5f } });
        // The detail resolution is 4 with 8 per patch. The saved grass map below is 8, twice as
        // fine.
        data.SetDetailResolution(4, 8);
        data.detailPrototypes = new[] { new DetailPrototype() };
        tc.get_terrain_settings(t0, "(all)");
        tree_save_class trees = new tree_save_class();
        // The tree stands at the corner whose height is 0.5 and is saved with width 2.
        trees.treeInstances.Add(new TreeInstance { position = new Vector3(0, 0.9f, 0), widthScale = 2 });
        tc.settings.treemap.Add(new treemap_class { map = new GameObject("TreeMap", typeof(save_trees)), load = true });
        tc.settings.treemap[0].map.GetComponent<save_trees>().tree_save.Add(trees);
        tc.settings.treemap[0].tree_param.Add(new tree_param_class { scale = 2, prototype = 1 });
        grass_save_class grass = new grass_save_class { resolution = 8 };
        // The 64 values fill the 8 × 8 saved map, each equal to its index.
        grass.details.Add(new detail_save_class { detail = Enumerable.Range(0, 64).ToArray() });
        tc.settings.grassmap.Add(new grassmap_class { map = new GameObject("GrassMap", typeof(save_grass)), load = true });
        tc.settings.grassmap[0].map.GetComponent<save_grass>().grass_save.Add(grass);
        tc.settings.grassmap[0].grass_param.Add(new grass_param_class { density = 2 });
        // The detail buffer of the generation, as generate_begin sizes it.
        tc.grass_detail = new[] { new detail_class { detail = new int[4, 4] } };
        tc.prelayer = new prelayer_class(0, 0);

        // With both maps marked to load, find_terrain(true) returns true and fills tree_instances
        // and grass_detail.
        Assert.True(tc.find_terrain(true));
        TreeInstance tree = tc.tree_instances.Single();
        // The tree's height becomes the terrain's 0.5 at its corner. Its width 2 is scaled by the
        // map's 2 to 4, and its prototype is the map's 1.
        Assert.Equal((0.5f, 4f, 1), (tree.position.y, tree.widthScale, tree.prototypeIndex));
        // Cell [x, y] takes saved cell (2x, 2y) (an 8 map into 4), doubled.
        Assert.Equal((0, 4, 32), (tc.grass_detail[0].detail[0, 0], tc.grass_detail[0].detail[1, 0], tc.grass_detail[0].detail[0, 1]));
    }
}
