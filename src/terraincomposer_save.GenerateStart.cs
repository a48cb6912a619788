/*
 * Sets up mesh and terrain generation passes. It picks which map's resolution sets the sampling
 * step, snaps a mesh's XZ footprint onto the object grid, and merges the footprints of all meshes.
 * It also samples mesh height and slope with a downward raycast and prepares row state before a
 * terrain pass. Both start methods leave prelayer.y at the top edge of the active area, so each
 * pass begins from yMax.
 */
using UnityEngine;

public partial class terraincomposer_save : MonoBehaviour
{
    /// <summary>
    /// An enabled output replaces resolution_mode only when its resolution is strictly above the
    /// largest seen so far. The highest resolution wins, and ties go to the earlier check:
    /// heightmap 513 and splatmap 512 keep Heightmap. If nothing is enabled or all resolutions are
    /// zero, Detailmap is used.
    /// </summary>
    public virtual void select_automatic_step_resolution(terrain_class preterrain1, area_class prearea)
    {
        int max = 0;
        if (preterrain1.terrain.terrainData.heightmapResolution > max && heightmap_output)
        {
            max = preterrain1.terrain.terrainData.heightmapResolution;
            prearea.resolution_mode = resolution_mode_enum.Heightmap;
        }
        if (colormap_resolution > max && color_output)
        {
            max = colormap_resolution;
            prearea.resolution_mode = resolution_mode_enum.Colormap;
        }
        if (preterrain1.terrain.terrainData.alphamapResolution > max && splat_output)
        {
            max = preterrain1.terrain.terrainData.alphamapResolution;
            prearea.resolution_mode = resolution_mode_enum.Splatmap;
        }
        if (preterrain1.terrain.terrainData.detailResolution > max && grass_output)
        {
            max = preterrain1.terrain.terrainData.detailResolution;
            prearea.resolution_mode = resolution_mode_enum.Detailmap;
        }
        if (prearea.tree_resolution > max && tree_output)
        {
            max = prearea.tree_resolution;
            prearea.resolution_mode = resolution_mode_enum.Tree;
        }
        if (prearea.object_resolution > max && object_output)
        {
            max = prearea.object_resolution;
            prearea.resolution_mode = resolution_mode_enum.Object;
        }
        if (max == 0)
        {
            prearea.resolution_mode = resolution_mode_enum.Detailmap;
        }
    }

    public virtual void select_automatic_step_resolution_mesh(area_class prearea)
    {
        // Mesh passes always step at object resolution, whatever outputs are enabled.
        resolution = object_resolution;
        prearea.resolution_mode = resolution_mode_enum.Object;
    }

    public virtual void generate_mesh_start()
    {
        premesh = meshes[prelayer.count_terrain];
        Rect tarea = get_mesh_area(prelayer.count_terrain);
        // Min edges round up and max edges round down, so the area shrinks onto grid points inside
        // the mesh; xMin 3.2 and xMax 17.9 at resolution 5 give 5 and 15.
        tarea.xMin = Mathf.Ceil(tarea.xMin / object_resolution) * object_resolution;
        tarea.yMin = Mathf.Ceil(tarea.yMin / object_resolution) * object_resolution;
        tarea.xMax = Mathf.Floor(tarea.xMax / object_resolution) * object_resolution;
        tarea.yMax = Mathf.Floor(tarea.yMax / object_resolution) * object_resolution;
        // xMin is set before width because setting xMin on a Rect keeps xMax, which changes the
        // width; setting width afterwards fixes xMax from the snapped start.
        prelayer.prearea.area.xMin = tarea.xMin; prelayer.prearea.area.yMin = tarea.yMin;
        prelayer.prearea.area.width = tarea.width; prelayer.prearea.area.height = tarea.height;

        prelayer.y = prelayer.prearea.area.yMax;
    }

    public virtual Rect get_mesh_area(int count_terrain)
    {
        // Local mesh bounds are shifted by the object's position only, so rotation and scale are
        // not applied; world X maps to the rect's x and world Z to its y.
        return new Rect()
        {
            xMin = meshes[count_terrain].mesh.bounds.center.x - meshes[count_terrain].mesh.bounds.extents.x + meshes[count_terrain].gameObject.transform.position.x,
            yMin = meshes[count_terrain].mesh.bounds.center.z - meshes[count_terrain].mesh.bounds.extents.z + meshes[count_terrain].gameObject.transform.position.z,
            width = meshes[count_terrain].mesh.bounds.size.x,
            height = meshes[count_terrain].mesh.bounds.size.z
        };
    }

    public virtual void get_meshes_areas()
    {
        for (int i = 0; i < meshes.Count; i++)
        {
            meshes[i].area = get_mesh_area(i);
        }
    }

    public virtual void calc_total_mesh_area()
    {
        Rect rarea = new Rect();
        // Seeds the total with the first mesh; with no mesh there is no area, and
        // generate_begin_mesh returns -1.
        if (meshes.Count == 0) return;
        meshes_area.area = get_mesh_area(0);

        // Each edge grows on its own; assigning xMin or yMin on a Rect keeps the opposite edge
        // where it was.
        for (int i = 1; i < meshes.Count; i++)
        {
            rarea = get_mesh_area(i);
            if (rarea.xMin < meshes_area.area.xMin)
                meshes_area.area.xMin = rarea.xMin;
            if (rarea.xMax > meshes_area.area.xMax)
                meshes_area.area.xMax = rarea.xMax;
            if (rarea.yMin < meshes_area.area.yMin)
                meshes_area.area.yMin = rarea.yMin;
            if (rarea.yMax > meshes_area.area.yMax)
                meshes_area.area.yMax = rarea.yMax;
        }
    }

    public virtual void GetMeshHeightSlope(mesh_class premesh1, Vector2 position)
    {
        Ray ray = new Ray();

        ray.direction = new Vector3(0f, -1f, 0f);
        // The ray starts 1000 units above the mesh pivot and is cast 2000 units, so only surfaces
        // within 1000 units above or below the pivot height are found.
        ray.origin = new Vector3(position.x, premesh1.transform.position.y + 1000f, position.y);
        RaycastHit hit = new RaycastHit();

        // A hit on any other layer counts as a miss. On a miss only the hit flag changes, and the
        // other fields keep their previous values.
        if (Physics.Raycast(ray, out hit, 2000f) && hit.collider.gameObject.layer == meshes_layer)
        {
            mesh_measure.hit = true;
            mesh_measure.height = hit.point.y;
            // Maps normal.y 1 (flat) to 0 and 0.5 to 1; 0.75 gives 0.5. Slopes steeper than 60
            // degrees give values above 1.
            mesh_measure.degree = 1f - (hit.normal.y - 0.5f) * 2f;
            mesh_measure.normal = hit.normal;
            mesh_measure.transform = hit.transform;
        }
        else
        {
            mesh_measure.hit = false;
        }
    }

    public virtual void generate_terrain_start()
    {
        // Outside world mode, only the current terrain is flagged as on the row, and the layer
        // uses that terrain's area.
        if (!generate_world_mode)
        {
            prelayer.prearea = preterrain.prearea;
            for (int i = 0; i < terrains.Count; i++)
                terrains[i].on_row = false;
            preterrain.on_row = true;
        }

        prelayer.y = prelayer.prearea.area.yMax;
        select_image_prelayer();

        // Two bytes per height sample; a 513 heightmap needs 526,338 bytes.
        if (button_export && heightmap_output)
            export_bytes = new byte[preterrain.terrain.terrainData.heightmapResolution * preterrain.terrain.terrainData.heightmapResolution * 2]; // *2 because UInt16 format
    }
}
