/*
 * Holds the serialized state of a terrain-generation component and the edit operations that keep
 * its nested structure consistent. Prelayers own ordered layer lists, descriptions group those
 * layers by storing their positions in the layer list, and prefilters point into one shared filter
 * list by index. Adding a layer always registers its position with a description, while
 * erase_layer does so only when its description flag is set. Erasing a prelayer moves the last
 * prelayer into the freed slot and rewrites the object output that pointed to it. Moving layers
 * between descriptions is built from add_layer, copy_layer and erase_layer, and count_layers
 * retallies output types afterward when enabled.
 */
using UnityEngine;
using ArabicSupport;
using System.Collections.Generic;

[System.Serializable]
public partial class terraincomposer_save : MonoBehaviour
{

    //heightmap-------------------------

    public int colormap_resolution = 2048;

    public GameObject Combine_Children;


    public string software_version = "Beta";
    public float software_id;




    public string filename;
    public Texture2D tex1;

    public int create_pass = -1;



    /// <summary>
    /// Heightmap sizes are a power of two plus one, from 4097 down to 33, largest first; the splat
    /// and detail lists below hold plain powers of two, down to 16 and 8.
    /// </summary>
    public string[] heightmap_resolution_list = { "4097", "2049", "1025", "513", "257", "129", "65", "33" };
    public string[] splatmap_resolution_list = { "2048", "1024", "512", "256", "128", "64", "32", "16" };
    public string[] detailmap_resolution_list = { "2048", "1024", "512", "256", "128", "64", "32", "16", "8" };


    public string[] detail_resolution_per_patch_list = { "8", "16", "32", "64", "128" };




    public string[] image_import_max_settings = { "32", "64", "128", "256", "512", "1024", "2048", "4096" };

    public TreeInstance[] trees;
    public int tree_number;

    public List<subfilter_class> subfilter = new List<subfilter_class>();
    /// <summary>
    /// This is one pool shared by every prefilter: add_filter appends here and stores only the new
    /// entry's position in the prefilter's filter_index list, so those references depend on
    /// positions in this list.
    /// </summary>
    public List<filter_class> filter = new List<filter_class>();
    public List<precolor_range_class> precolor_range = new List<precolor_range_class>();



    /// <summary>
    /// Excluded from Unity serialization, so this reference is not written out with the component's
    /// saved data.
    /// </summary>
    [System.NonSerialized]
    public terraincomposer_save script;
    public int show_prelayer; //main
    /// <summary>
    /// Each prelayer's index field is set to its position here by add_prelayer and erase_prelayer,
    /// and object outputs refer to prelayers by that position through prelayer_index.
    /// </summary>
    public List<prelayer_class> prelayers = new List<prelayer_class>();
    public prelayer_class prelayer;
    public List<int> prelayer_stack = new List<int>();
    public List<Rect> area_stack = new List<Rect>();

    public bool area_stack_enabled;
    public bool area_skip;
    public List<GenerateArea_Class> areaStack = new List<GenerateArea_Class>();


    public int count_area;
    /// <summary>
    /// When false, count_layers returns at once and the six layer_* tallies below keep their last
    /// values.
    /// </summary>
    public bool layer_count = true;
    public bool placed_count = true;
    public bool overlap;


    /// <summary>
    /// Per-output-type layer totals over all prelayers, rebuilt from zero by count_layers.
    /// </summary>
    public int layer_heightmap;
    public int layer_color;
    public int layer_splat;
    public int layer_tree;
    public int layer_grass;
    public int layer_object;

    public bool layer_heightmap_foldout;
    public bool layer_color_foldout;
    public bool layer_splat_foldout;
    public bool layer_tree_foldout;
    public bool layer_grass_foldout;
    public bool layer_object_foldout;

    public layer_class current_layer;
    public filter_class current_filter;
    public subfilter_class current_subfilter;



    public string terrain_text = "Terrain:";
    public terrain_class masterTerrain;
    /// <summary>
    /// add_filter puts a new filter's image into MultiTerrain mode when this list holds more than
    /// one terrain.
    /// </summary>
    public List<terrain_class> terrains = new List<terrain_class>();

    public string raw_path = string.Empty;
    public string raw_save_path = string.Empty;

    public bool terrains_foldout = true;
    public bool terrainSearch;
    public Transform terrainSearchParent;
    public Rect terrainMenuRect;
    public bool terrains_active = true;

    public bool terrains_foldout2 = true;
    public remarks_class remarks = new remarks_class();
    public remarks_class mesh_remarks = new remarks_class();

    public int terrain_instances = 1;
    public Vector2 terrainInstances;
    public bool terrain_asset_erase;
    public int terrain_tiles = 1;
    public Vector2 terrainTiles;
    public bool terrainTileLink = true;
    public string terrain_path;
    public Transform terrain_parent;
    public string terrain_scene_name = "Terrain";
    public string terrain_asset_name = "New Terrain";

    public float object_resolution = 10f;
    public Transform object_search;
    public List<mesh_class> meshes = new List<mesh_class>();

    public int meshes_layer;
    public bool meshes_active = true;
    public bool meshes_foldout = true;

    public bool meshes_foldout2 = true;
    public float meshes_heightscale;

    public area_class meshes_area = new area_class();
    public string mesh_text = "Meshes";

    public mesh_measure_class mesh_measure = new mesh_measure_class();



    //Environment-------------------------
    public string terrain_slice_path; //Object..Position (hardcoded)
    public Transform terrain_slice_parent; //Logica..Environment

    //Swap
    public bool swap_color_range_select; //Logica..Environment
    public int swap_color_range_number; //Logica..Environment
    public precolor_range_class swap_precolor_range;

    //Copy
    public bool copy_color_range_select; //Logica..Environment


    //Swap
    public bool swap_tree_select; //Logica..Environment
    public tree_class swap_tree1; //Logica..Environment
    public tree_output_class swap_tree_output; //Logica..Environment
    public int swap_tree_position; //Logica..Environment

    //Copy
    public bool copy_tree_select; //Logica..Environment
    public tree_class copy_tree1; //Logica..Environment


    //Swap
    public bool swap_object_select; //Logica..Environment
    public object_output_class swap_object_output; //Logica..Environment
    public int swap_object_number; //System

    //Copy
    public bool copy_object_select; //Logica..Environment


    //Swap
    public bool swap_description_select; //Logica..Layer..Prelayer
    public int swap_description_prelayer_index; //Base-Layers
    public int swap_description_position; //Base-Layers

    //Copy
    public bool copy_description_select; //Logica..Layer..Prelayer
    public int copy_description_prelayer_index; //Base-Layers
    public int copy_description_position; //Base-Layers


    //Swap
    public bool swap_layer_select; //Logica..Layer..Prelayer
    public int swap_prelayer_index; //Base-Layers
    public int swap_layer_index; //Base-Layers

    //Copy
    public bool copy_layer_select; //Logica..Layer..Prelayer
    public int copy_prelayer_index; //Base-Layers
    public int copy_layer_index; //Base-Layers


    //Swap
    public bool swap_filter_select; //Logica..Layer..Prelayer

    //Copy
    public bool copy_filter_select; //Logica..Layer..Prelayer


    //Swap
    public bool swap_subfilter_select; //Logica..Layer..Filter
    public presubfilter_class swap_presubfilter; //Logica..Layer..Filter
    public int swap_subfilter_index; //Base-Layers

    //Copy
    public bool copy_subfilter_select; //Logica..Layer..Filter
    public subfilter_class copy_subfilter1; //Logica..Layer..Filter

    //base..variabales

    public terrain_class preterrain;
    public mesh_class premesh;

    public float mix;
    public float xx;
    public float zz;


    public float resolution = 2048;              //Base..Variabales..Terrain
    public int splat_plus = 1;                   //Base..Variabales..Terrain

    /// <summary>
    /// Degrees per radian, 180 divided by an approximation of pi, about 57.2958.
    /// </summary>
    public float Rad2Deg = 180 / 3.141593f;        //Base..Variabales..Terrain



    //DETAMAP

    public detail_class[] grass_detail;    //Base..Variabales..Terrain
    public SplatPrototype splat1 = new SplatPrototype();



    //Counters
    public int count_value;
    public int count_color_range;
    public int count_prelayer;
    public int count_layer;
    public int count_tree;
    public int count_object;
    public int count_filter;
    public int count_subfilter;
    public int call_from;                 //Base..Variabales..count



    //============================================================
    //Temp-Variables
    //============================================================

    //filter
    public float random_range;                   //Base..Variabales..Temp-Variables
    public float random_range2;                  //Base..Variabales..Temp-Variables

    //Color
    public Color color1;                  //Base..Variabales..Temp-Variables
    public Color color2;                  //Base..Variabales..Temp-Variables
    public float color_r;                        //Base..Variabales..Temp-Variables
    public float color_g;                        //Base..Variabales..Temp-Variables
    public float color_b;                        //Base..Variabales..Temp-Variables
    public float color_a;                        //Base..Variabales..Temp-Variables

    public bool heightmap_output = true;  //Outputs
    public bool heightmap_output_layer = false;  //Outputs
    public bool color_output = true;      //Outputs
    public bool splat_output = true;      //Outputs
    public bool tree_output = true;       //Outputs
    public bool grass_output = true;      //Outputs
    public bool object_output = true;     //Outputs
    public bool world_output = false;     //Outputs
    public bool line_output = false;      //Outputs
    public bool button1 = false;





    public bool button_export;            //Base..Variables..Export
    public string button_generate_text = "Generate"; //Base..Variabales..Export
    public Texture2D export_texture;      //Base..Variabales..Export
    public byte[] export_bytes;           //Base..Variabales..Export
    public string export_file = string.Empty;             //Base..Variabales..Export
    public string export_path;            //Base..Variabales..Export
    public string export_name;            //Base..Variabales..Export
    public bool export_color_advanced = true;          //Base..Variabales..Export

    public Color export_color = Color.white;             //Base..Variabales..Export
    public bool export_color_curve_advanced;    //Base..Variabales..Export
    public AnimationCurve export_color_curve = AnimationCurve.Linear(0, 0, 1, 1);     //Base..Variabales..Export
    public AnimationCurve export_color_curve_red = AnimationCurve.Linear(0, 0, 1, 1); //Base..Variabales..Export
    public AnimationCurve export_color_curve_green = AnimationCurve.Linear(0, 0, 1, 1); //Base..Variabales..Export
    public AnimationCurve export_color_curve_blue = AnimationCurve.Linear(0, 0, 1, 1); //Base..Variabales..Export

    public int seed = 10;                       //Base..Variable..Export
    public bool generate;                 //Base..Variables..Export
    public bool generateDone;                 //Base..Variables..Export
    public bool generate_manual;          //Base..Variabales..Export
    public int generate_speed = 10;       //Base..Variabales..Export
    public bool generate_speed_display;   //Base..Variabales..Export
    public bool generate_sub_break;
    public bool generate_pause;
    public float generate_call_time;
    public float generate_call_time2;
    public float generate_call_delay;
    public float generate_time;
    public float generate_time_start;
    public bool generate_on_top = true;      //Base..Variabales..Export
    public bool generate_world_mode;          //Base..Variabales..Export
    public bool generate_auto;            //Base..Variabales..Export
    public int generate_auto_mode = 1;    //Base..Variabales..Export
    public float generate_auto_delay1;      //Base..Variabales..Export
    public float generate_auto_delay2 = 0.2f;      //Base..Variabales..Export
    public bool generate_call;


    public bool generate_error;           //Base..Variabales..Export


    //SkipVars
    public int generate_export;           //Base..Variabales..Export



    //Temporary Vars------

    public float[,] heights;              //Base..Variabales..GenerateTile

    //tile
    public float[,,] alphamap;            //Base..Variabales..GenerateTile



    public List<TreeInstance> tree_instances = new List<TreeInstance>(); //Base..Variabales..GenerateTile


    // Grass

    public int grass_resolution_old = 0; //Base..Variabales..GenerateTile


    //ObjectPlacer

    public Color color;                  //Base..Variabales..GenerateTile

    public int object_speed = 3;               //Base..Variabales..GenerateTile




    //Setting
    public bool runtime;                  //Base..Variabales..GenerateTile
    public bool auto_speed = false;             //Base..Variabales..GenerateTile
    public float auto_speed_time;         //Base..Variabales..GenerateTile
    public float auto_speed_object_time;         //Base..Variabales..GenerateTile
    public int min_speed = 3;             //Base..Variabales..GenerateTile
    public float frames;                  //Base..Variabales..GenerateTile
    public float object_frames;           //Base..Variabales..GenerateTile
    public int target_frame = 60;         //Base..Variabales..GenerateTile


    public bool only_heightmap;           //Base..Variabales..GenerateTile
    public int terrain_index_old = -1;         //Base..Variabales..GenerateTile
    public Color tree_color;             //Base..Variabales..GenerateTile
    public float layer_x;                //Base..Variabales..GenerateTile
    public float layer_y;                //Base..Variabales..GenerateTile
    public bool unload_textures = true;           //Base..Variabales..GenerateTile
    public bool clean_memory  = true;             //Base..Variabales..GenerateTile
    public float splat_total;            //Base..Variabales..GenerateTile

    //TC3
    public List<distance_class> objects_placed = new List<distance_class>();
    public distance_class object_info = new distance_class();

    public int heightmap_x;              //Base..Variabales..GenerateTile
    public int heightmap_y;              //Base..Variabales..GenerateTile
    public int heightmap_x_old;              //Base..Variabales..GenerateTile
    public int heightmap_y_old;              //Base..Variabales..GenerateTile
    public int detailmap_x;              //Base..Variabales..GenerateTile
    public int detailmap_y;              //Base..Variabales..GenerateTile
    public int h_local_x;                //Base..Variabales..GenerateTile
    public int h_local_y;                //Base..Variabales..GenerateTile
    public int map_x;                    //Base..Variabales..GenerateTile
    public int map_y;                    //Base..Variabales..GenerateTile

    public bool measure_normal;          //Base..Variabales..GenerateTile
    public bool place = true;
                     //Base..Variabales..GenerateTile
    public Vector3 position;             //Base..Variabales..GenerateTile
    public Vector3 scale;                //Base..Variabales..GenerateTile


    public float height;                 //Base..Variabales..GenerateTile
    public float height_interpolated;    //Base..Variabales..GenerateTile
    public float degree;                 //Base..Variabales..GenerateTile
    public Vector3 normal;               //Base..Variabales..GenerateTile

    public float local_x_rot;            //Base..Variabales..GenerateTile
    public float local_y_rot;            //Base..Variabales..GenerateTile
    public float local_x;                //Base..Variabales..GenerateTile
    public float local_y;                //Base..Variabales..GenerateTile
    public float a;                      //Base..Variabales..GenerateTile
    public float b;                      //Base..Variabales..GenerateTile

    /// <summary>
    /// Constructed without a seed argument, so its sequence is not tied to the seed field above.
    /// </summary>
    public System.Random random = new System.Random(); //Base..Variabales..GenerateTile



    //Menu

    public bool measure_tool = false;                   //Tools..measureTool
    public bool measure_tool_foldout = true;            //Tools..measureTool
    public bool measure_tool_active;                    //Tools..measureTool  
    public bool measure_tool_undock = false;            //Tools..measureTool
    public bool measure_tool_clicked = false;                  //Tools..measureTool
    public float measure_tool_range = 10000;            //Tools..measureTool
    public bool measure_tool_inrange;                          //Tools..measureTool
    public Vector2 measure_tool_terrain_point;          //Tools..measureTool
    public Vector2 measure_tool_terrain_point_interpolated; //Tools..measureTool
    public bool measure_tool_converter_foldout;         //Tools..measureTool
    public float measure_tool_converter_height_input;   //Tools..measureTool
    public float measure_tool_converter_height;         //Tools..measureTool
    public float measure_tool_converter_angle_input;    //Tools..measureTool
    public float measure_tool_converter_angle;          //Tools..measureTool
    public bool stitch_tool = true;                     //Tools..stitchTool
    public bool stitch_tool_foldout = true;             //Tools..stitchTool
    public float stitch_tool_border_influence = 20;     //Tools..stitchTool
    public AnimationCurve stitch_tool_curve = AnimationCurve.Linear(0, 0, 1, 1); //Tools..stitchTool
    public float stitch_tool_strength = 1;              //Tools..stitchTool
    public bool stitch_command;                                //Tools..stitchTool
    public bool smooth_tool = true;                     //Tools..smoothTool
    public bool smooth_tool_foldout = true;             //Tools..smoothTool
    public float smooth_tool_strength = 1;              //Tools..smoothTool
    public int smooth_tool_repeat = 1;                  //Tools..smoothTool
    public bool smooth_tool_advanced;                   //Tools..smoothTool
    public float smooth_tool_layer_strength = 1;        //Tools..smoothTool
    public bool smooth_command;                                //Tools..smoothTool

    public string[] smooth_tool_terrain;                //Tools..smoothTool


    public int smooth_tool_terrain_select;              //Tools..smoothTool
    public animation_curve_class smooth_tool_height_curve = new animation_curve_class(); //Tools..smoothTool
    public animation_curve_class smooth_tool_angle_curve = new animation_curve_class(); //Tools..smoothTool

    public bool quick_tools = true;                     //Tools..Quicktools
    public bool quick_tools_foldout = true;             //Tools..Quicktools

    public bool slice_tool = true;
    public bool slice_tool_active;
    public bool slice_tool_foldout = true;
    public bool slice_tool_heightmap_foldout;
    public bool slice_tool_all_foldout;
    public Rect slice_tool_rect;
    public Terrain slice_tool_terrain;
    public bool slice_tool_erase_terrain_scene = true;
    public bool slice_tool_erase_terrain_data;
    public Vector2 slice_tool_offset;
    public float slice_tool_min_height;


    public bool sphere_draw = true;                     //Tools..Quicktools
    public float sphere_radius = 10;                     //Tools..Quicktools

    public Vector3 measure_tool_point_old;
    public bool image_tools;             //Image..Tools

    public texture_tool_class texture_tool = new texture_tool_class();
    public pattern_tool_class pattern_tool = new pattern_tool_class();
    public heightmap_tool_class heightmap_tool = new heightmap_tool_class();


    //Description
    public bool description_display = true;             //Description
    public float description_space = 15;                 //Description
    public animation_curve_class curve_in_memory_old;

    public bool meshcapture_tool = true;
    public bool meshcapture_tool_foldout = true;
    public GameObject meshcapture_tool_object;
    public Texture2D meshcapture_tool_image;
    public Transform meshcapture_tool_pivot;
    public int meshcapture_tool_image_width = 128;
    public int meshcapture_tool_image_height = 128;
    public float meshcapture_tool_scale = 1f;
    public bool meshcapture_tool_save_scale = true;
    public bool meshcapture_tool_shadows;
    public Color meshcapture_tool_color = Color.white;
    public Color meshcapture_background_color = Color.black;



    public int row_object_count;  //Other
    public bool break_x;          //Other
    public float break_time = 0.2f;      //Other
    public float break_time_set;  //Other


    public bool generate_settings = false;
    public bool generate_settings_foldout = true;
    public int tile_resolution = 1000;
    public int trees_maximum = 1000;


    public terraincomposer_save script_base;
    public save_trees tree_script;
    public save_grass grass_script;

    public int tc_id;


    /// <summary>
    /// add_prelayer copies settings.area_max into each new prelayer's area.
    /// </summary>
    public settings_class settings = new settings_class();

    public RaycastHit hit;
    public int layerHit;

    public GameObject TerrainComposer_Parent; //TerrainComposer3 Gameobject


    [HideInInspector]
    public float filter_value;            //Base..Variabales..GenerateTile
    [HideInInspector]
    public float filter_strength;         //Base..Variabales..GenerateTile
    [HideInInspector]
    public float filter_input;            //Base..Variabales..GenerateTile
    [HideInInspector]
    public float filter_combine;          //Base..Variabales..GenerateTile
    [HideInInspector]
    public float filter_combine_start;          //Base..Variabales..GenerateTile
    [HideInInspector]
    public float subfilter_value;
    [HideInInspector]
    public int byte_hi2;
    [HideInInspector]
    public int byte_hi;
    [HideInInspector]
    public int byte_lo;


    public List<raw_file_class> raw_files = new List<raw_file_class>();

    //USER DATA
    public bool converted_resolutions;
    public float converted_version;

    
    public GameObject RTP_LODmanager1;
    public Component rtpLod_script;


    public List<object_point_class> pointsRange = new List<object_point_class>();
    public List<GameObject> placedObjects = new List<GameObject>();
    public Vector2 imagePosition;

    /// <summary>
    /// Maps each of the seven condition types that has a heightmap counterpart, with Always
    /// becoming Generate and the other six going to the same-named value; any other condition value
    /// also falls back to Generate.
    /// </summary>
    public virtual heightmap_type_enum GetHeightmapEnum(condition_type_enum input)
    {
        return input == condition_type_enum.Always ? heightmap_type_enum.Generate : input == condition_type_enum.Image ? heightmap_type_enum.Image : input == condition_type_enum.Random ? heightmap_type_enum.Random : input == condition_type_enum.RandomRange ? heightmap_type_enum.RandomRange : input == condition_type_enum.Current ? heightmap_type_enum.Current : input == condition_type_enum.RawHeightmap ? heightmap_type_enum.RawHeightmap : input == condition_type_enum.RayCast ? heightmap_type_enum.RayCast : heightmap_type_enum.Generate;
    }

    /// <summary>
    /// Inverse of GetHeightmapEnum: Generate maps to Always, the six same-named values map across,
    /// and anything unmatched becomes Always, so a round trip returns the starting value for the
    /// seven paired values.
    /// </summary>
    public virtual condition_type_enum GetCondtionTypeEnum(heightmap_type_enum input)
    {
        return input == heightmap_type_enum.Generate ? condition_type_enum.Always : input == heightmap_type_enum.Image ? condition_type_enum.Image : input == heightmap_type_enum.Random ? condition_type_enum.Random : input == heightmap_type_enum.RandomRange ? condition_type_enum.RandomRange : input == heightmap_type_enum.Current ? condition_type_enum.Current : input == heightmap_type_enum.RawHeightmap ? condition_type_enum.RawHeightmap : input == heightmap_type_enum.RayCast ? condition_type_enum.RayCast : condition_type_enum.Always;
    }

    //-----------------------------------
    //PRELAYER
    //-----------------------------------
    public virtual void add_prelayer(bool search_level)
    {
        // The new prelayer is appended, so its position is the old Count; the next lines set its
        // index field to that position and copy settings.area_max into its area before calling
        // prearea.max().
        prelayers.Add(new prelayer_class(0, prelayers.Count));
        prelayers[prelayers.Count - 1].index = prelayers.Count - 1;
        prelayers[prelayers.Count - 1].prearea.area_max = settings.area_max;
        prelayers[prelayers.Count - 1].prearea.max();
        prelayers[prelayers.Count - 1].set_prelayer_text();

        // With search_level set, the prelayers are walked from prelayer 0 to find the object
        // output that points at the new prelayer and record how deep it sits; otherwise level
        // stays as the constructor left it.
        if (search_level)
            search_level_prelayer(0, prelayers.Count - 1, 0);

    }

    public virtual void erase_prelayer(int prelayer_index)
    {
        // Layers are erased first, while the prelayer is still at prelayer_index, each through
        // erase_layer with description updates off.
        erase_layers(prelayers[prelayer_index]);

        // Instead of removing from the middle, the erased prelayer is swapped with the last one so
        // only that last prelayer changes position. Example: with 4 prelayers and prelayer_index
        // 1, slots 1 and 3 trade places and slot 3 is then removed.
        if (prelayer_index < prelayers.Count - 1)
            swap_prelayer1(prelayer_index, prelayers.Count - 1);

        prelayers.RemoveAt(prelayers.Count - 1);

        // True only when a swap happened, that is when the erased prelayer was not the last one;
        // then the moved prelayer's references, index field and text are updated for its new slot.
        if (prelayer_index < prelayers.Count)
        {
            // Must run after RemoveAt: search_prelayer looks for references equal to the new
            // Count, which is the old position of the moved prelayer. In the example above Count
            // is now 3, so a reference to 3 becomes 1.
            search_prelayer(prelayer_index);

            prelayers[prelayer_index].index = prelayer_index;
            prelayers[prelayer_index].set_prelayer_text();
        }
    }

    public virtual void search_prelayer(int prelayer_index)
    {
        // Scans every object output of every layer and redirects the first one whose
        // prelayer_index equals prelayers.Count to prelayer_index, then returns, so at most one
        // reference is rewritten per call.
        for (int i = 0; i < prelayers.Count; i++)
            for (int j = 0; j < prelayers[i].layer.Count; j++)
                for (int k = 0; k < prelayers[i].layer[j].object_output.@object.Count; k++)
                    if (prelayers[i].layer[j].object_output.@object[k].prelayer_index == prelayers.Count)
                    {
                        prelayers[i].layer[j].object_output.@object[k].prelayer_index = prelayer_index;
                        return;
                    }
    }

    public virtual void search_level_prelayer(int prelayer_index, int find_index, int level)
    {
        // Depth-first walk from prelayer_index through object outputs marked prelayer_created,
        // carrying the nesting depth in level. Because level is a by-value parameter, the
        // increment and decrement around each child keep siblings at the same depth. On a match
        // the current call returns, while enclosing calls go on scanning their remaining outputs.
        // Example: if prelayer 0 creates prelayer 1, which creates prelayer 2, searching for 2
        // from 0 records level 2.
        for (int i = 0; i < prelayers[prelayer_index].layer.Count; i++)
        {
            for (int j = 0; j < prelayers[prelayer_index].layer[i].object_output.@object.Count; j++)
            {
                if (prelayers[prelayer_index].layer[i].object_output.@object[j].prelayer_created)
                {
                    level++;

                    if (prelayers[prelayer_index].layer[i].object_output.@object[j].prelayer_index == find_index)
                    {
                        prelayers[prelayers[prelayer_index].layer[i].object_output.@object[j].prelayer_index].level = level;
                        return;
                    }
                        
                    search_level_prelayer(prelayers[prelayer_index].layer[i].object_output.@object[j].prelayer_index, find_index, level);

                    level--;
                }
            }
            
        }
    }

    public virtual void swap_prelayer1(int prelayer_index1, int prelayer_index2)
    {
        // Exchanges only the two list slots; index fields and object references to either prelayer
        // are not touched here, so the caller has to update them, as erase_prelayer does.
        prelayer_class prelayer3 = prelayers[prelayer_index1];

        prelayers[prelayer_index1] = prelayers[prelayer_index2];
        prelayers[prelayer_index2] = prelayer3;
    }


    //-----------------------------------
    //DESCRIPTION
    //-----------------------------------
    public virtual void new_layergroup(prelayer_class prelayer1, int description_number)
    {
        // Erases every layer of the description while keeping the description entry itself. The
        // count is captured before the loop and position 0 is read on every pass, so the loop
        // depends on each erase_layer call, with its description flag on, taking that first entry
        // out of the list.
        int max = prelayer1.predescription.description[description_number].layer_index.Count;
        for (int i = 0; i < max; i++)
            erase_layer(prelayer1, prelayer1.predescription.description[description_number].layer_index[0], description_number, 0, true, true, false);
    }

    public virtual void erase_description(prelayer_class prelayer1, int description_number)
    {
        // With only one description left nothing is erased or removed, but count_layers still
        // runs.
        if (prelayer1.predescription.description.Count > 1)
        {
            int max = prelayer1.predescription.description[description_number].layer_index.Count;
            for (int i = 0; i < max; i++)
                erase_layer(prelayer1, prelayer1.predescription.description[description_number].layer_index[0], description_number, 0, true, true, false);

            prelayer1.predescription.erase_description(description_number);
        }
        count_layers();
    }

    public virtual void swap_description(int description_number1, int description_number2, prelayer_class prelayer1)
    {
        // Only description_number2 is range-checked, so an out-of-range target makes the call do
        // nothing; description_number1 must already be valid.
        if (description_number2 >= 0 && description_number2 <= prelayer1.predescription.description.Count - 1)
        {
            int count1 = prelayer1.predescription.description[description_number1].layer_index.Count;
            int count2 = prelayer1.predescription.description[description_number2].layer_index.Count;
            int index = 0;

            // Text, edit state and foldout are exchanged directly because they belong to the
            // group, not to its layers.
            string text = prelayer1.predescription.description[description_number1].text;
            bool edit = prelayer1.predescription.description[description_number1].edit;

            prelayer1.predescription.description[description_number1].text = prelayer1.predescription.description[description_number2].text;
            prelayer1.predescription.description[description_number2].text = text;

            prelayer1.predescription.description[description_number1].edit = prelayer1.predescription.description[description_number2].edit;
            prelayer1.predescription.description[description_number2].edit = edit;

            bool foldout = prelayer1.predescription.description[description_number1].foldout;
            prelayer1.predescription.description[description_number1].foldout = prelayer1.predescription.description[description_number2].foldout;
            prelayer1.predescription.description[description_number2].foldout = foldout;

            // Layers are moved rather than swapped in place: this loop moves each of description
            // 1's layers, head first, to the end of description 2, and the next loop moves the
            // first count2 entries of description 2, its original layers, to description 1.
            // Example: d1 [A,B], d2 [C] becomes d1 [], d2 [C,A,B], then d1 [C], d2 [A,B].
            index = 0;
            while (index < count1)
            {
                replace_layer(0, description_number1, description_number2, prelayer1);
                index++;
            }

            index = 0;
            while (index < count2)
            {
                replace_layer(0, description_number2, description_number1, prelayer1);
                index++;
            }
            prelayer1.predescription.set_description_enum();
        }
    }

    public virtual void replace_layer(int source_layer_index, int source_description_number, int target_description_number, prelayer_class prelayer1)
    {
        // The insertion point is the global layer position just past the target description's last
        // layer, found by passing the target's current layer count as the local index; for groups
        // of 3, 2 and 4 layers, target 1 gives 3 + 2 = 5.
        int update_layer = get_layer_position(prelayer1.predescription.description[target_description_number].layer_index.Count, target_description_number, prelayer1);

        // add_layer creates a placeholder there with color output, no filter and no recount, and
        // registers it at the end of the target description; the next line overwrites that slot
        // with a copy of the source layer.
        add_layer(prelayer1, update_layer, layer_output_enum.color, target_description_number, prelayer1.predescription.description[target_description_number].layer_index.Count, false, false, true);
        prelayer1.layer[update_layer] = copy_layer(prelayer1.layer[prelayer1.predescription.description[source_description_number].layer_index[source_layer_index]], true, true);
        // The source is then erased with description update, loop command and recount all on; its
        // global index is looked up after the insertion above, not before it.
        erase_layer(prelayer1, prelayer1.predescription.description[source_description_number].layer_index[source_layer_index], source_description_number, source_layer_index, true, true, true);
    }

    public virtual void count_layers()
    {
        if (layer_count)
        {
            //layer group--------------------------
            layer_heightmap = layer_color = layer_splat = layer_tree = layer_grass = layer_object = 0;

            int i = 0;
            int max1 = prelayers.Count;
            while (i < max1)
            {
                int j = 0;
                int max2 = prelayers[i].layer.Count;
                while (j < max2)
                {
                    // Outputs outside the six listed types are not counted.
                    layer_output_enum type = prelayers[i].layer[j].output;

                    if (type == layer_output_enum.heightmap) layer_heightmap++;
                    else if (type == layer_output_enum.color) layer_color++;
                    else if (type == layer_output_enum.splat) layer_splat++;
                    else if (type == layer_output_enum.tree) layer_tree++;
                    else if (type == layer_output_enum.grass) layer_grass++;
                    else if (type == layer_output_enum.@object) layer_object++;

                    j++;
                }
                i++;
            }
        }
    }

    public virtual void erase_layers(prelayer_class prelayer1)
    {
        // Erases every layer of the prelayer by removing position 0 repeatedly, with description
        // updates and recount off, so the predescription lists are left as they are;
        // erase_prelayer calls it before the prelayer itself is removed.
        int max = prelayer1.layer.Count;
        for (int i = 0; i < max; i++)
        {
            erase_layer(prelayer1, 0, 0, 0, false, true, false);
        }   
    }

    public virtual void erase_layer(prelayer_class prelayer1, int layer_number, int description_number, int layer_index, bool description, bool loop_layer, bool count_layer)
    {
        // On an empty layer list nothing is removed, yet the description update, optional recount
        // and text refresh below still run.
        if (prelayer1.layer.Count > 0)
        {
            // Runs the current loop command over the layer before it goes; loop_layer does not
            // read the prelayer index, so -1 stands for none.
            if (loop_layer) this.loop_layer(prelayer1.layer[layer_number], -1);

            // Filters owned by the layer and by each of its tree outputs are released before the
            // layer object is dropped from the list.
            erase_filters(prelayer1.layer[layer_number].prefilter);

            int max = prelayer1.layer[layer_number].tree_output.tree.Count;
            for (int i = 0; i < max; i++) erase_filters(prelayer1.layer[layer_number].tree_output.tree[i].prefilter);

            prelayer1.layer.RemoveAt(layer_number);
        }

        // erase_layers passes false here; every other caller in view passes true.
        if (description) prelayer1.predescription.erase_layer_index(layer_number, layer_index, description_number);
        if (count_layer) count_layers();
        prelayer1.set_prelayer_text();
    }

    public virtual void strip_layer(prelayer_class prelayer1, int layer_number)
    {
        // Removes the prelayers this layer created through its object outputs, plus the layer's
        // own filters, but leaves the layer itself in the list. Each erase_prelayer can move the
        // last prelayer into the erased slot and repoint one object reference, so later iterations
        // can read prelayer_index values that were just rewritten.
        for (int i = 0; i < prelayer1.layer[layer_number].object_output.@object.Count; i++)
        {
            if (prelayer1.layer[layer_number].object_output.@object[i].prelayer_created)
                erase_prelayer(prelayer1.layer[layer_number].object_output.@object[i].prelayer_index);
        }

        erase_filters(prelayer1.layer[layer_number].prefilter);
    }

    public virtual void add_layer(prelayer_class prelayer1, int layer_number, layer_output_enum layer_output, int description_number, int layer_index, bool new_filter, bool count_layer, bool custom)
    {
        // Inserting at layer_number shifts all later layers up by one, which is why the
        // description entry is registered in the same call.
        prelayer1.layer.Insert(layer_number, new layer_class());
        // add_filter appends to the shared filter pool, so filter[filter.Count - 1] below is this
        // layer's new filter only when new_filter is true, which the final condition also checks.
        if (new_filter) add_filter(0, prelayer1.layer[layer_number].prefilter);

        prelayer1.layer[layer_number].output = layer_output;

        prelayer1.predescription.add_layer_index(layer_number, layer_index, description_number);

        if (count_layer) count_layers();

        prelayer1.set_prelayer_text();

        // A custom heightmap layer created with a filter gets that filter set to the Always
        // condition, which GetHeightmapEnum maps to Generate.
        if (layer_output == layer_output_enum.heightmap && custom && new_filter)
            filter[filter.Count - 1].type = condition_type_enum.Always;
    }

    public virtual void swap_layer(prelayer_class prelayer1, int layer_number1, prelayer_class prelayer2, int layer_number2, bool blink)
    {
        // Only layer_number2 is range-checked against prelayer2; layer_number1 must be valid. The
        // two prelayers may differ, so layers can move between them, and no description lists
        // change here.
        if (layer_number2 >= 0 && layer_number2 <= prelayer2.layer.Count - 1)
        {
            layer_class layer3 = prelayer1.layer[layer_number1];

            prelayer1.layer[layer_number1] = prelayer2.layer[layer_number2];
            prelayer2.layer[layer_number2] = layer3;

            if (blink)
            {
                // Blink brightens each swapped layer's color by one on every channel, but only
                // while red is below 1.5: red 0.8 becomes 1.8, and a further swap leaves 1.8
                // alone.
                if (prelayer1.layer[layer_number1].color_layer[0] < 1.5f)
                    prelayer1.layer[layer_number1].color_layer += new Color(1, 1, 1, 1);

                if (prelayer2.layer[layer_number2].color_layer[0] < 1.5f)
                    prelayer2.layer[layer_number2].color_layer += new Color(1, 1, 1, 1);
            }
        }
    }

    public virtual int get_layer_position(int layer_index, int description_number, prelayer_class prelayer1) //layer_number
    {
        // The sum assumes layers are stored grouped by description in description order, so a
        // group's global start is the total size of the groups before it. With group sizes 3, 2
        // and 4, description 2 and local index 1 give 3 + 2 + 1 = 6. The local index is not
        // checked against the group size, and a description_number outside the list returns -1.
        int count = 0;

        for (int i = 0; i < prelayer1.predescription.description.Count; i++)
        {
            if (i == description_number)
                return count + layer_index;

            count += prelayer1.predescription.description[i].layer_index.Count;
        }
        return -1;
    }

    public virtual int get_layer_description(prelayer_class prelayer1, int layer_index) //layer_number
    {
        // Returns the first description whose layer_index list contains the given global position,
        // or -1 when none does.
        for (int i = 0; i < prelayer1.predescription.description.Count; i++)
            for (int j = 0; j < prelayer1.predescription.description[i].layer_index.Count; j++)
                if (prelayer1.predescription.description[i].layer_index[j] == layer_index)
                    return i;

        return -1;
    }



    //layer sorting
    public virtual void layer_sort(prelayer_class prelayer, int description_number)
    {
        // Selection sort of one description by output priority heightmap, color, splat, tree,
        // grass, object: for each position i, the group from i onward is scanned for the first
        // layer of each type, and the highest-priority type found is swapped into i. Positions j
        // are local to the group, while swap_layer receives global indices from layer_index, so
        // layer objects move but the index lists stay unchanged.
        int heightmap = 0;
        int color = 0;
        int splat = 0;
        int tree = 0;
        int grass = 0;
        int @object = 0;

        for (int i = 0; i < prelayer.predescription.description[description_number].layer_index.Count; i++)
        {
            // The flags reset for each position, so the position variables above matter only for
            // types found in this pass; if slot i already holds the best type, the match is i
            // itself and the swap changes nothing, and layers of any other output type are never
            // picked.
            bool found_heightmap = false, found_color = false, found_splat = false, found_tree = false, found_grass = false, found_object = false;

            for (int j = i; j < prelayer.predescription.description[description_number].layer_index.Count; j++)
            {
                if (!found_heightmap && prelayer.layer[prelayer.predescription.description[description_number].layer_index[j]].output == layer_output_enum.heightmap)
                { heightmap = j; found_heightmap = true; }
                if (!found_color && prelayer.layer[prelayer.predescription.description[description_number].layer_index[j]].output == layer_output_enum.color)
                { color = j; found_color = true; }
                if (!found_splat && prelayer.layer[prelayer.predescription.description[description_number].layer_index[j]].output == layer_output_enum.splat)
                { splat = j; found_splat = true; }
                if (!found_tree && prelayer.layer[prelayer.predescription.description[description_number].layer_index[j]].output == layer_output_enum.tree)
                { tree = j; found_tree = true; }
                if (!found_grass && prelayer.layer[prelayer.predescription.description[description_number].layer_index[j]].output == layer_output_enum.grass)
                { grass = j; found_grass = true; }
                if (!found_object && prelayer.layer[prelayer.predescription.description[description_number].layer_index[j]].output == layer_output_enum.@object)
                { @object = j; found_object = true; }
            }

            if (found_heightmap)
            {
                swap_layer(prelayer, prelayer.predescription.description[description_number].layer_index[i], prelayer, prelayer.predescription.description[description_number].layer_index[heightmap], false);
            }
            else if (found_color)
            {
                swap_layer(prelayer, prelayer.predescription.description[description_number].layer_index[i], prelayer, prelayer.predescription.description[description_number].layer_index[color], false);
            }
            else if (found_splat)
            {
                swap_layer(prelayer, prelayer.predescription.description[description_number].layer_index[i], prelayer, prelayer.predescription.description[description_number].layer_index[splat], false);
            }
            else if (found_tree)
            {
                swap_layer(prelayer, prelayer.predescription.description[description_number].layer_index[i], prelayer, prelayer.predescription.description[description_number].layer_index[tree], false);
            }
            else if (found_grass)
            {
                swap_layer(prelayer, prelayer.predescription.description[description_number].layer_index[i], prelayer, prelayer.predescription.description[description_number].layer_index[grass], false);
            }
            else if (found_object)
            {
                swap_layer(prelayer, prelayer.predescription.description[description_number].layer_index[i], prelayer, prelayer.predescription.description[description_number].layer_index[@object], false);
            }
        }

    }

    public virtual void LayerSort(prelayer_class prelayer, int layerGroupIndex)
    {
        // Insertion sort of one description by the numeric value of each layer's output enum,
        // ascending. When a layer is smaller than its predecessor it is swapped back, i steps back
        // so the loop compares the next pair down, and moveUp records where the sinking layer came
        // from. Once it stops sinking or reaches the front, i jumps back to moveUp so scanning
        // resumes after the sorted prefix. Only adjacent swaps are made, so layers with equal
        // outputs keep their order.
        description_class description = prelayer.predescription.description[layerGroupIndex];

        int moveUp = -1;
        int outputA = 0;
        int outputB = 0;

        for (int i = 1; i < description.layer_index.Count; i++)
        {
            layer_class layerA = prelayer.layer[description.layer_index[i]];
            layer_class layerB = prelayer.layer[description.layer_index[i - 1]];

            outputA = (int)layerA.output;
            outputB = (int)layerB.output;

            if (outputA < outputB)
            {
                swap_layer(prelayer, prelayer.predescription.description[layerGroupIndex].layer_index[i], prelayer, prelayer.predescription.description[layerGroupIndex].layer_index[i - 1], false);

                if (moveUp == -1)
                    moveUp = i;

                if (i > 1)
                {
                    // Subtracting 2 offsets the loop's i++, so the next comparison is between
                    // positions i - 1 and i - 2, where the swapped layer now sits.
                    i -= 2;
                }
                else
                {
                    // At the front there is nothing left to compare, so scanning resumes just
                    // after the position the layer started from.
                    i = moveUp;
                    moveUp = -1;
                }
            }
            else if (moveUp != -1)
            {
                // Example with outputs [2, 0, 1]: i = 1 swaps to [0, 2, 1] and resumes at 2; i = 2
                // swaps to [0, 1, 2] and steps back to compare positions 1 and 0; that pair is in
                // order, so i returns to 2 and the loop ends.
                i = moveUp;
                moveUp = -1;
            }
        }
    }

    public virtual void layers_sort(prelayer_class prelayer)
    {
        // Sorts every description with LayerSort, the numeric-order version, not the
        // priority-based layer_sort.
        for (int i = 0; i < prelayer.predescription.description.Count; i++)
        {
            LayerSort(prelayer, i);
        }
    }

    //filters
    public virtual void erase_filters(prefilter_class prefilter)
    {
        // The count is read before the loop and erase_filter is always given position 0, so the
        // loop runs once per index the prefilter held at the start, working from the front.
        int index = prefilter.filter_index.Count;
        for (int i = 0; i < index; i++)
            erase_filter(0, prefilter);
    }

    public virtual void add_filter(int filter_number, prefilter_class prefilter)
    {
        // The new filter goes to the end of the shared pool, while its pool position is inserted
        // at filter_number within the prefilter, so a prefilter's order is independent of pool
        // order. Example: with 5 filters in the pool, the new one sits at position 5 and the
        // prefilter stores 5.
        filter.Add(new filter_class());
        prefilter.filter_index.Insert(filter_number, filter.Count - 1);

        // With more than one terrain the new filter's image starts in MultiTerrain mode; on a
        // single terrain it keeps the filter_class default.
        if (terrains.Count > 1)
            filter[filter.Count - 1].preimage.image_mode = image_mode_enum.MultiTerrain;

        prefilter.set_filter_text();
    }

}
