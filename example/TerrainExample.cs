// The terrain generator's example (dotnet run --project example -- terrain): the host builds a
// terrain and puts a terraincomposer_save on an object beside it, then calls the component as
// the generator's window would, printing what each call computed. The component is a library for
// its caller: it starts nothing of its own.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Drives one terraincomposer_save on one terrain (heightmap resolution 129, size 1000 x 500 x
/// 1000), printing each step with Print as a "==" label line and an indented result line. Every
/// step works on the same component, its filter list and its prelayers, so each depends on what
/// earlier calls left: layers and filters are added, sorted, regrouped, copied, pruned and erased,
/// then heights are generated and applied, a mesh is built from heights x/256 (0 to 0.5 across the
/// 129 columns), rocks are placed until generate clears, and the terrain is tiled 2 x 2. Run
/// returns 0 when it finishes.
/// </summary>
public static class TerrainExample
{
    public static int Run()
    {
        TerrainData data = new TerrainData();
        data.heightmapResolution = 129;
        data.size = new Vector3(1000, 500, 1000);
        Terrain terrain = Terrain.CreateTerrainGameObject(data).GetComponent<Terrain>();
        terrain.name = "Terrain_x0_y0";

        terraincomposer_save tc = new GameObject("TerrainComposer").AddComponent<terraincomposer_save>();
        tc.terrains.Add(new terrain_class { terrain = terrain });
        tc.get_terrain_settings(tc.terrains[0], "(all)");
        tc.new_layers();
        prelayer_class p = tc.prelayers[0];
        Print("new_layers", "prelayers " + tc.prelayers.Count + ", area step " + p.prearea.step + ", resolution " + p.prearea.resolution);

        tc.add_layer(p, 0, layer_output_enum.@object, 0, 0, true, true, false);
        tc.add_layer(p, 1, layer_output_enum.splat, 0, 1, true, true, false);
        tc.add_layer(p, 2, layer_output_enum.heightmap, 0, 2, true, true, true);
        tc.add_filter(1, p.layer[1].prefilter);
        Print("add_layer x3, add_filter", Layers(tc, p) + "; filters " + tc.filter.Count + ", the heightmap filter " + tc.filter[p.layer[2].prefilter.filter_index[0]].type
            + "; " + p.layer[1].prefilter.filter_text + "; layer counts heightmap " + tc.layer_heightmap + " splat " + tc.layer_splat + " object " + tc.layer_object);

        tc.layers_sort(p);
        Print("layers_sort", Layers(tc, p));

        p.predescription.description.Add(new description_class { text = "Objects" });
        tc.replace_layer(2, 0, 1, p);
        Print("replace_layer (object layer to a new group)", string.Join(", ", p.predescription.description.Select(d => d.text + " [" + string.Join(" ", d.layer_index) + "]"))
            + "; group of layer 2: " + tc.get_layer_description(p, 2) + "; filters " + tc.filter.Count);

        tc.add_object(p.layer[2].object_output, 0);
        object_class owner = p.layer[2].object_output.@object[0];
        owner.prelayer_created = true;
        owner.prelayer_index = 1;
        tc.add_prelayer(true);
        Print("add_object, add_prelayer(true)", p.layer[2].object_output.object_text + "; prelayers " + tc.prelayers.Count + ", the new one at level " + tc.prelayers[1].level);

        layer_class copy = tc.copy_layer(p.layer[1], true, true);
        Print("copy_layer (splat layer)", "copy's filters [" + string.Join(" ", copy.prefilter.filter_index) + "] beside the source's ["
            + string.Join(" ", p.layer[1].prefilter.filter_index) + "]; filters " + tc.filter.Count);

        tc.reset_link_filter();
        for (int i = 0; i < tc.filter.Count; i++) tc.search_filter_index(i);
        tc.erase_unlinked_filter(true);
        Print("erase_unlinked_filter (the copy is in no layer stack)", "filters " + tc.filter.Count + "; " + string.Join(", ", Host.Logs));

        tc.erase_filter(0, p.layer[1].prefilter);
        Print("erase_filter (the splat layer's first)", "filters " + tc.filter.Count + "; splat layer [" + string.Join(" ", p.layer[1].prefilter.filter_index)
            + "], heightmap layer [" + string.Join(" ", p.layer[0].prefilter.filter_index) + "], object layer [" + string.Join(" ", p.layer[2].prefilter.filter_index) + "]");

        tc.strip_layer(p, 2);
        tc.erase_layer(p, 2, 1, 0, true, true, true);
        tc.erase_description(p, 1);
        Print("strip_layer, erase_layer, erase_description", Layers(tc, p) + "; groups " + p.predescription.description.Count + "; filters " + tc.filter.Count + "; prelayers " + tc.prelayers.Count);

        tc.loop_prelayer("(eho)(asr)", 0, false);
        Print("loop_prelayer (eho)(asr)", "heightmap_output_layer " + tc.heightmap_output_layer + ", step_old " + p.prearea.step_old);

        tc.set_smooth_tool_terrain_popup();
        Print("set_smooth_tool_terrain_popup", string.Join(", ", tc.smooth_tool_terrain));
        Print("calc_rotation_pixel (10, 0) by 90 about (0, 0)", tc.calc_rotation_pixel(10, 0, 0, 0, 90).ToString("F2"));
        Print("perlin_noise (3.3, 7.7), frequency 1, 3 octaves", tc.perlin_noise(3.3f, 7.7f, 0, 0, 1, 3, 0.5f).ToString("F3"));
        Color packed = tc.convert_float_to_color(2.5f);
        Print("convert_float_to_color 2.5", packed + " -> " + BitConverter.ToSingle(new[] { (byte)Mathf.RoundToInt(packed.r * 255), (byte)Mathf.RoundToInt(packed.g * 255), (byte)Mathf.RoundToInt(packed.b * 255), (byte)Mathf.RoundToInt(packed.a * 255) }, 0));

        tc.setTerrainAreaMax(tc.terrains[0]);
        tc.set_output(layer_output_enum.heightmap);
        Print("generate_begin (heightmap output)", "result " + tc.generate_begin() + ", area " + tc.preterrain.prearea.area + ", step " + tc.preterrain.prearea.step
            + ", heights " + tc.heights.GetLength(0) + "x" + tc.heights.GetLength(1) + ", first row at y " + tc.prelayer.y);
        tc.heights[64, 64] = 0.5f;
        tc.terrain_apply(tc.preterrain);
        Print("terrain_apply (one generated height of 0.5)", "height at the centre " + data.GetHeight(64, 64) + ", flushed " + terrain.flushed);
        tc.reset_all_outputs();
        Print("reset_all_outputs", "height at the centre " + data.GetHeight(64, 64));
        float[,] ramp = new float[129, 129];
        for (int y = 0; y < 129; y++) for (int x = 0; x < 129; x++) ramp[y, x] = x / 256f;
        data.SetHeights(0, 0, ramp);
        Print("convert_terrains_to_mesh (heights rising along x)", tc.convert_terrains_to_mesh());
        Mesh mesh = GameObject.Find("Terrains Mesh").GetComponentInChildren<MeshFilter>().mesh;
        Print("the mesh, calc_terrain_angle", mesh.vertices.Length + " vertices; at the centre normal " + mesh.normals[64 * 129 + 64] + ", tangent " + mesh.tangents[64 * 129 + 64]
            + ", slope " + tc.calc_terrain_angle(tc.terrains[0], 500, 500, 1).ToString("F1") + " degrees");
        tc.meshcapture_tool_object = GameObject.Find("Terrains Mesh");
        tc.meshcapture_tool_scale = 0.1f;
        Print("export_meshcapture (128 x 128, scale 0.1)", tc.export_meshcapture() + "; pixels drawn " + tc.meshcapture_tool_image.GetPixels().Count(c => c.r > 0));
        // Filters and objects: on a terrain rising along x, an object layer's filter reads the
        // sample at the centre, then generate_object places a rock every 100 units.
        tc.new_layers();
        tc.add_layer(tc.prelayers[0], 0, layer_output_enum.@object, 0, 0, true, true, false);
        layer_class rocks = tc.prelayers[0].layer[0];
        filter_class f = tc.filter[rocks.prefilter.filter_index[0]];
        tc.current_layer = rocks;
        tc.height = data.GetInterpolatedHeight(0.5f, 0.5f) / data.size.y;
        tc.degree = data.GetSteepness(0.5f, 0.5f);
        tc.normal = data.GetInterpolatedNormal(0.5f, 0.5f);
        string values = "";
        foreach (condition_type_enum type in new[] { condition_type_enum.Elevation, condition_type_enum.Steepness, condition_type_enum.Direction })
        {
            f.type = type;
            tc.filter_value = 0;
            tc.calc_filter_value(f, 500, 500);
            values += type + " " + tc.filter_value.ToString("F3") + "  ";
        }
        Print("calc_filter_value at (500, 500)", values);

        tc.add_object(rocks.object_output, 0);
        object_class rock = rocks.object_output.@object[0];
        rock.object1 = new GameObject("Rock");
        rock.terrain_height = true;
        rock.scale_end = new Vector3(2, 2, 2);
        tc.terrains[0].prearea.resolution_mode = resolution_mode_enum.Object;
        tc.terrains[0].prearea.object_resolution = 10;
        tc.get_terrain_settings(tc.terrains[0], "(all)(fir)");
        tc.object_output = true;
        int begin = tc.generate_begin();
        tc.generate = true;
        string results = "";
        while (tc.generate) results += tc.generate_object(tc.prelayer);
        Print("generate_begin, generate_object (a rock every 100 units)", "begin " + begin + ", results " + results + "; placed " + rock.placed + ", the last at " + tc.position + " scaled " + tc.scale);
        tc.terrains[0].heightmapPixelError = 8;
        tc.create_terrain(tc.terrains[0], new Vector2(2, 2));
        Print("create_terrain 2 x 2 (copies of the first terrain)", string.Join(", ", tc.terrains.Select(t => t.terrain.name + " at " + t.terrain.transform.position.ToString("F0")
            + " pixel error " + t.terrain.heightmapPixelError)));
        Host.Frame();
        Terrain corner = tc.terrains[0].terrain;
        Print("neighbours after a frame (TerrainNeighbors)", corner.name + ": right " + corner.rightNeighbor.name + ", top " + corner.topNeighbor.name);
        return 0;
    }

    static string Layers(terraincomposer_save tc, prelayer_class p)
    {
        return "layers " + string.Join(" ", p.layer.Select(l => l.output == layer_output_enum.heightmap ? "heightmap" : l.output.ToString()));
    }

    static void Print(string call, string result)
    {
        Console.WriteLine("== " + call);
        Console.WriteLine("  " + result);
    }
}
