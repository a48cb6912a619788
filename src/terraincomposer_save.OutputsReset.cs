/*
 * Resets terrain outputs to empty states, keeps raw file index references consistent, and starts
 * generation runs. The reset methods zero heightmaps, alphamap textures, tree instances and detail
 * layers, either for one terrain_class entry or for every entry in terrains. Scene references are
 * turned into names by set_references and found again by name in restore_references. Colour range
 * helpers, float to byte splitting into byte_hi2, byte_hi and byte_lo, and a wireframe mesh
 * capture drawn with Line support the tools. generate_begin, generate_begin_mesh and
 * GenerateHeightmapBegin share the prelayer, preterrain, seed and output flags; they return 1 once
 * the run has started or a negative code when a check fails.
 */
using Boo.Lang.Runtime;
using UnityEngine;

public partial class terraincomposer_save : MonoBehaviour
{
    /// <summary>
    /// One pass that serves three modes over the raw file indices held by terrains, filters and
    /// subfilters. mark_linked rebuilds each raw file's linked flag, check_double reports whether
    /// raw_file_index is used more than once, and relink rewrites placeholder indices. Indices of
    /// -1 or below are skipped. With mark_linked set, every other stored index must be below
    /// raw_files.Count, because raw_files is indexed with it directly.
    /// </summary>
    public virtual bool loop_raw_file(int raw_file_index, bool check_double, bool relink, bool mark_linked)
    {
        // A single counter shared by all three loops, so one use on a terrain and one on a filter
        // already count as a double.
        int uses = 0;
        if (mark_linked)
        {
            // Only files that are not created are cleared here. Created files keep their current
            // linked flag, and any referenced file is set to true in the loops below.
            for (int i = 0; i < raw_files.Count; i++)
            {
                if (!raw_files[i].created)
                {
                    raw_files[i].linked = false;
                }
            }
        }
        for (int j = 0; j < terrains.Count; j++)
        {
            if (terrains[j].raw_file_index > -1)
            {
                if (mark_linked)
                {
                    raw_files[terrains[j].raw_file_index].linked = true;
                }
                if (check_double)
                {
                    if (terrains[j].raw_file_index == raw_file_index)
                    {
                        uses++;
                    }
                    // Checked after each match, so the method returns true at the second reference
                    // it finds. Marking and relinking for later entries are then skipped.
                    if (uses > 1)
                    {
                        return true;
                    }
                }
                // raw_files.Count, one past the last valid index, is the placeholder value. For
                // example, with 3 raw files, a stored index of 3 is replaced by raw_file_index.
                if (relink && terrains[j].raw_file_index == raw_files.Count)
                {
                    terrains[j].raw_file_index = raw_file_index;
                }
            }
        }
        // Filters without a raw block are skipped. Otherwise each of their indices gets the same
        // three-mode treatment as the terrain index above.
        for (int k = 0; k < filter.Count; k++)
        {
            if (filter[k].raw != null)
            {
                for (int l = 0; l < filter[k].raw.file_index.Count; l++)
                {
                    if (filter[k].raw.file_index[l] > -1)
                    {
                        if (mark_linked)
                        {
                            raw_files[filter[k].raw.file_index[l]].linked = true;
                        }
                        if (check_double)
                        {
                            if (filter[k].raw.file_index[l] == raw_file_index)
                            {
                                uses++;
                            }
                            if (uses > 1)
                            {
                                return true;
                            }
                        }
                        if (relink && filter[k].raw.file_index[l] == raw_files.Count)
                        {
                            filter[k].raw.file_index[l] = raw_file_index;
                        }
                    }
                }
            }
        }
        // Same handling as the filter loop, applied to subfilters. It runs only when no early
        // return has happened yet.
        for (int m = 0; m < subfilter.Count; m++)
        {
            if (subfilter[m].raw != null)
            {
                for (int n = 0; n < subfilter[m].raw.file_index.Count; n++)
                {
                    if (subfilter[m].raw.file_index[n] > -1)
                    {
                        if (mark_linked)
                        {
                            raw_files[subfilter[m].raw.file_index[n]].linked = true;
                        }
                        if (check_double)
                        {
                            if (subfilter[m].raw.file_index[n] == raw_file_index)
                            {
                                uses++;
                            }
                            if (uses > 1)
                            {
                                return true;
                            }
                        }
                        if (relink && subfilter[m].raw.file_index[n] == raw_files.Count)
                        {
                            subfilter[m].raw.file_index[n] = raw_file_index;
                        }
                    }
                }
            }
        }
        // Reached when check_double found at most one use, or when check_double was off.
        return false;
    }

    /// <summary>
    /// Detaches raw file number index from every filter and subfilter by setting the matching
    /// entries to -1. The loops in loop_raw_file then skip those entries. The raw_file_index of
    /// each terrain is left as it is.
    /// </summary>
    public virtual void reset_raw_file(int index)
    {
        for (int i = 0; i < filter.Count; i++)
        {
            if (!RuntimeServices.EqualityOperator(filter[i].raw, null))
            {
                for (int j = 0; j < filter[i].raw.file_index.Count; j++)
                {
                    if (filter[i].raw.file_index[j] == index)
                    {
                        filter[i].raw.file_index[j] = -1;
                    }
                }
            }
        }
        for (int k = 0; k < subfilter.Count; k++)
        {
            if (!RuntimeServices.EqualityOperator(subfilter[k].raw, null))
            {
                for (int l = 0; l < subfilter[k].raw.file_index.Count; l++)
                {
                    if (subfilter[k].raw.file_index[l] == index)
                    {
                        subfilter[k].raw.file_index[l] = -1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears heights, splat, trees and grass on all terrains, because every call passes all = true
    /// or loops over the whole list. terrains must hold at least one entry. If terrains[0] has no
    /// Terrain or TerrainData, the heightmap and grass resets do nothing for any terrain, because
    /// they check that first entry before looping.
    /// </summary>
    public virtual void reset_all_outputs()
    {
        terrain_reset_heightmap(terrains[0], true);
        terrain_all_reset_splat();
        terrain_reset_trees(terrains[0], true);
        terrain_reset_grass(terrains[0], true);
        terrain_reset_heightmap(terrains[0], true);
        loop_prelayer("(cpo)", 0, true);
    }

    /// <summary>
    /// Writes an all-zero height array, which flattens the terrain to height 0. With all set, every
    /// terrain in terrains is flattened, but only when preterrain1 itself has a Terrain and
    /// TerrainData.
    /// </summary>
    public virtual void terrain_reset_heightmap(terrain_class preterrain1, bool all)
    {
        if (preterrain1.terrain && preterrain1.terrain.terrainData)
        {
            // A new float array is zero-filled, so no explicit clear is needed. Its side is the
            // heightmap resolution because SetHeights at (0,0) covers the whole map.
            float[,] value = new float[preterrain1.terrain.terrainData.heightmapResolution, preterrain1.terrain.terrainData.heightmapResolution];
            if (!all)
            {
                if (preterrain1.terrain)
                {
                    preterrain1.terrain.terrainData.SetHeights(0, 0, value);
                    // Every reset path sets color_terrain to this same value (0.5, 0.5, 1, 1).
                    preterrain1.color_terrain = new Color(0.5f, 0.5f, 1f, 1f);
                }
            }
            else
            {
                for (int i = 0; i < terrains.Count; i++)
                {
                    if (terrains[i].terrain)
                    {
                        // The buffer is square, so Mathf.Sqrt(value.Length) gives its side. For
                        // example, 513 x 513 = 263169 and sqrt(263169) = 513. A new buffer is made
                        // only when a terrain's resolution differs from the current one.
                        if (terrains[i].terrain.terrainData.heightmapResolution != Mathf.Sqrt(value.Length))
                        {
                            value = new float[terrains[i].terrain.terrainData.heightmapResolution, terrains[i].terrain.terrainData.heightmapResolution];
                        }
                        terrains[i].terrain.terrainData.SetHeights(0, 0, value);
                        terrains[i].color_terrain = new Color(0.5f, 0.5f, 1f, 1f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Puts all splat weight on the first layer. The first alpha texture is filled with pure red
    /// (weight 1 on channel 0), and every other texture is filled with zeros. Nothing changes when
    /// splat_alpha is still null after assign_terrain_splat_alpha.
    /// </summary>
    public virtual void terrain_reset_splat(terrain_class preterrain1)
    {
        if (preterrain1.terrain && preterrain1.terrain.terrainData)
        {
            assign_terrain_splat_alpha(preterrain1);
            if (preterrain1.splat_alpha != null)
            {
                if (preterrain1.splat_alpha.Length > 0)
                {
                    texture_fill(preterrain1.splat_alpha[0], new Color(1f, 0f, 0f, 0f), true);
                }
                if (preterrain1.splat_alpha.Length > 1)
                {
                    for (int i = 1; i < preterrain1.splat_alpha.Length; i++)
                    {
                        texture_fill(preterrain1.splat_alpha[i], new Color(0f, 0f, 0f, 0f), true);
                    }
                }
                // Reads a 1 x 1 block at the origin and writes it back unchanged. This step does
                // not alter the data; it only issues a SetAlphamaps call after the textures were
                // filled.
                preterrain1.terrain.terrainData.SetAlphamaps(0, 0, preterrain1.terrain.terrainData.GetAlphamaps(0, 0, 1, 1));
                preterrain1.color_terrain = new Color(0.5f, 0.5f, 1f, 1f);
            }
        }
    }

    /// <summary>
    /// Runs the single-terrain splat reset on each entry. Entries without a Terrain or TerrainData
    /// are skipped inside it.
    /// </summary>
    public virtual void terrain_all_reset_splat()
    {
        for (int i = 0; i < terrains.Count; i++)
        {
            terrain_reset_splat(terrains[i]);
        }
    }

    /// <summary>
    /// Sets every pixel one at a time with SetPixel. A null texture is ignored. apply controls
    /// whether Apply is called, which uploads the pixels to the GPU copy.
    /// </summary>
    public virtual void texture_fill(Texture2D texture, Color color, bool apply)
    {
        if (!(texture == null))
        {
            int width = texture.width;
            int height = texture.height;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    texture.SetPixel(j, i, color);
                }
            }
            if (apply)
            {
                texture.Apply();
            }
        }
    }

    /// <summary>
    /// Replaces the tree instances with an empty array. With all set, the loop also calls Flush on
    /// each terrain. The single-terrain path does not call Flush, and preterrain1 is not used at
    /// all when all is true.
    /// </summary>
    public virtual void terrain_reset_trees(terrain_class preterrain1, bool all)
    {
        if (!all)
        {
            if (preterrain1.terrain && preterrain1.terrain.terrainData)
            {
                preterrain1.terrain.terrainData.treeInstances = new TreeInstance[0];
                preterrain1.color_terrain = new Color(0.5f, 0.5f, 1f, 1f);
            }
        }
        else
        {
            for (int i = 0; i < terrains.Count; i++)
            {
                if (terrains[i].terrain && terrains[i].terrain.terrainData)
                {
                    terrains[i].terrain.terrainData.treeInstances = new TreeInstance[0];
                    terrains[i].terrain.Flush();
                    terrains[i].color_terrain = new Color(0.5f, 0.5f, 1f, 1f);
                }
            }
        }
    }

    /// <summary>
    /// Zeroes every detail layer, one SetDetailLayer call per detail prototype. It uses a
    /// zero-filled int array of detailResolution x detailResolution and reuses it the same way as
    /// the heightmap reset.
    /// </summary>
    public virtual void terrain_reset_grass(terrain_class preterrain1, bool all)
    {
        if (preterrain1.terrain && preterrain1.terrain.terrainData)
        {
            int[,] value = new int[preterrain1.terrain.terrainData.detailResolution, preterrain1.terrain.terrainData.detailResolution];
            if (!all)
            {
                if (preterrain1.terrain)
                {
                    for (int i = 0; i < preterrain1.terrain.terrainData.detailPrototypes.Length; i++)
                    {
                        preterrain1.terrain.terrainData.SetDetailLayer(0, 0, i, value);
                    }
                    preterrain1.color_terrain = new Color(0.5f, 0.5f, 1f, 1f);
                }
            }
            else
            {
                for (int j = 0; j < terrains.Count; j++)
                {
                    if (terrains[j].terrain)
                    {
                        // The same square-root check as the heightmap reset. A buffer is rebuilt
                        // only when a terrain's detail resolution differs from the previous one.
                        if (terrains[j].terrain.terrainData.detailResolution != Mathf.Sqrt(value.Length))
                        {
                            value = new int[terrains[j].terrain.terrainData.detailResolution, terrains[j].terrain.terrainData.detailResolution];
                        }
                        for (int k = 0; k < terrains[j].terrain.terrainData.detailPrototypes.Length; k++)
                        {
                            terrains[j].terrain.terrainData.SetDetailLayer(0, 0, k, value);
                        }
                        terrains[j].color_terrain = new Color(0.5f, 0.5f, 1f, 1f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Detects whether another terrains entry (a different terrain_class object) already uses the
    /// same Terrain as preterrain. If so, preterrain.terrain is cleared and true is returned. After
    /// clearing, the null check stops any further matches. A preterrain with no Terrain always
    /// returns false.
    /// </summary>
    public virtual bool terrains_check_double(terrain_class preterrain)
    {
        bool result = false;
        for (int i = 0; i < terrains.Count; i++)
        {
            if (terrains[i].terrain == preterrain.terrain && preterrain.terrain != null && !RuntimeServices.EqualityOperator(terrains[i], preterrain))
            {
                preterrain.terrain = null;
                result = true;
            }
        }
        return result;
    }

    public virtual void erase_terrain(int number)
    {
        // Entries are removed only while more than one exists. The last entry is replaced by an
        // empty one instead, which keeps the list at count 1.
        if (terrains.Count > 1)
        {
            terrains.RemoveAt(number);
        }
        else
        {
            terrains[number] = new terrain_class();
        }
        // Runs both after a removal that leaves one entry and after the replacement path. The
        // remaining terrain gets tile position (0, 0) and a 1 x 1 tile grid.
        if (terrains.Count == 1)
        {
            terrains[0].tile_x = 0f;
            terrains[0].tile_z = 0f;
            terrains[0].tiles = new Vector2(1f, 1f);
        }
        // Refreshes the popup and text that depend on the terrain list, after the list has
        // changed.
        set_smooth_tool_terrain_popup();
        set_terrain_text();
    }

    /// <summary>
    /// Inverse of set_references: looks up GameObjects by the names it stored. A terrain reference
    /// is overwritten whenever an object with that name is found. Object and parent references are
    /// filled only when they are currently missing. Names that are empty or not found leave the
    /// references unchanged.
    /// </summary>
    public virtual void restore_references()
    {
        for (int i = 0; i < terrains.Count; i++)
        {
            if (terrains[i].name != string.Empty)
            {
                GameObject terrain_object = GameObject.Find(terrains[i].name);
                if (terrain_object)
                {
                    // GetComponent can return null when the found object has no Terrain, which
                    // leaves the entry without a terrain.
                    terrains[i].terrain = (Terrain)terrain_object.GetComponent(typeof(Terrain));
                }
            }
        }
        for (int j = 0; j < prelayers.Count; j++)
        {
            for (int k = 0; k < prelayers[j].layer.Count; k++)
            {
                for (int l = 0; l < prelayers[j].layer[k].object_output.@object.Count; l++)
                {
                    object_class @object = prelayers[j].layer[k].object_output.@object[l];
                    if (@object.name != string.Empty && !@object.object1)
                    {
                        @object.object1 = GameObject.Find(@object.name);
                    }
                    if (@object.parent_name != string.Empty && !@object.parent)
                    {
                        GameObject parent_object = GameObject.Find(@object.parent_name);
                        if (parent_object)
                        {
                            @object.parent = parent_object.transform;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores the scene name of each assigned terrain, output object and parent transform, so
    /// restore_references can find them again with GameObject.Find. Entries with missing references
    /// keep their previous names.
    /// </summary>
    public virtual void set_references()
    {
        for (int i = 0; i < terrains.Count; i++)
        {
            if (terrains[i].terrain)
            {
                terrains[i].name = terrains[i].terrain.name;
            }
        }
        for (int j = 0; j < prelayers.Count; j++)
        {
            for (int k = 0; k < prelayers[j].layer.Count; k++)
            {
                for (int l = 0; l < prelayers[j].layer[k].object_output.@object.Count; l++)
                {
                    object_class @object = prelayers[j].layer[k].object_output.@object[l];
                    if (@object.object1)
                    {
                        @object.name = @object.object1.name;
                    }
                    if (@object.parent)
                    {
                        @object.parent_name = @object.parent.name;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns where color lies between two corner colours, in the range 0 to 1. Each RGB channel's
    /// bounds are first swapped into ascending order. Colours outside the box return 0. Otherwise
    /// the result is the summed channel offset divided by the summed channel range. Example: start
    /// (0.2, 0.2, 0.2), end (0.6, 0.6, 0.6), color (0.4, 0.4, 0.4) gives 0.6 / 1.2 = 0.5.
    /// </summary>
    public virtual float calc_color_pos(Color color, Color color_start, Color color_end)
    {
        // Keeps the unswapped start, because color_start's channel is overwritten before color_end
        // needs its old value.
        Color original_start = color_start;
        float range_sum = 0f;
        float offset_sum = 0f;
        if (color_start.r > color_end.r)
        {
            color_start.r = color_end.r;
            color_end.r = original_start.r;
        }
        if (color_start.g > color_end.g)
        {
            color_start.g = color_end.g;
            color_end.g = original_start.g;
        }
        if (color_start.b > color_end.b)
        {
            color_start.b = color_end.b;
            color_end.b = original_start.b;
        }
        Color range = color_end - color_start;
        color -= color_start;
        float result;
        // Alpha is subtracted too but never tested, so only RGB decides whether the colour is
        // inside the box.
        if (color.r < 0f || color.g < 0f || color.b < 0f)
        {
            result = 0f;
        }
        else if (color.r > range.r || color.g > range.g || color.b > range.b)
        {
            result = 0f;
        }
        else
        {
            range_sum += range.r + range.g + range.b;
            offset_sum += color.r + color.g + color.b;
            // A zero range can only happen when start equals end on every channel, and then color
            // equals start. That case returns 1 instead of dividing by zero.
            result = ((range_sum != 0f) ? (offset_sum / range_sum) : 1f);
        }
        return result;
    }

    /// <summary>
    /// Inclusive per-channel box test on RGB, with each channel's bounds sorted the same way as in
    /// calc_color_pos. Alpha is ignored.
    /// </summary>
    public virtual bool color_in_range(Color color, Color color_start, Color color_end)
    {
        Color original_start = color_start;
        if (color_start.r > color_end.r)
        {
            color_start.r = color_end.r;
            color_end.r = original_start.r;
        }
        if (color_start.g > color_end.g)
        {
            color_start.g = color_end.g;
            color_end.g = original_start.g;
        }
        if (color_start.b > color_end.b)
        {
            color_start.b = color_end.b;
            color_end.b = original_start.b;
        }
        return color.r >= color_start.r && color.r <= color_end.r && color.g >= color_start.g && color.g <= color_end.g && color.b >= color_start.b && color.b <= color_end.b;
    }

    /// <summary>
    /// One random time drives all three curves. The result therefore lies on the straight line from
    /// start to end, not anywhere in the colour box, and it is the linear blend at that time. Alpha
    /// is always 1.
    /// </summary>
    public virtual Color random_color_from_range(Color color_start, Color color_end)
    {
        Color result = default(Color);
        AnimationCurve curve_red = AnimationCurve.Linear(0f, color_start.r, 1f, color_end.r);
        AnimationCurve curve_green = AnimationCurve.Linear(0f, color_start.g, 1f, color_end.g);
        AnimationCurve curve_blue = AnimationCurve.Linear(0f, color_start.b, 1f, color_end.b);
        float time = UnityEngine.Random.Range(0f, 1f);
        result.r = curve_red.Evaluate(time);
        result.g = curve_green.Evaluate(time);
        result.b = curve_blue.Evaluate(time);
        result.a = 1f;
        return result;
    }

    /// <summary>
    /// Scales a value in 0..1 to 16 bits and stores its high and low bytes in byte_hi and byte_lo;
    /// nothing is returned. Example: 0.5 gives 32767.5, truncated to 32767 (0x7FFF), so byte_hi is
    /// 127 and byte_lo is 255.
    /// </summary>
    public virtual void convert_16to8_bit(float value)
    {
        value *= 65535f;
        ushort value16 = (ushort)value;
        this.byte_hi = value16 >> 8;
        this.byte_lo = value16 - (this.byte_hi << 8);
    }

    /// <summary>
    /// Scales by 2^23 and splits the result into three bytes, stored in byte_hi2, byte_hi and
    /// byte_lo. Example: 0.5 gives 4194304 (0x400000), so byte_hi2 is 64 and the other two are 0.
    /// byte_hi2 must be set first because both later lines subtract it.
    /// </summary>
    public virtual void convert_24to8_bit(float value)
    {
        value *= 8388608f;
        uint value24 = (uint)value;
        byte_hi2 = (int)(value24 >> 16);
        this.byte_hi = (int)((value24 - (uint)(this.byte_hi2 << 16)) >> 8);
        this.byte_lo = (int)(value24 - (uint)(this.byte_hi2 << 16) - (uint)(this.byte_hi << 8));
    }

    /// <summary>
    /// Draws a top-down wireframe of every mesh under meshcapture_tool_object into a new texture of
    /// the configured size. It returns -1 when no object is set and 1 otherwise. Vertices are made
    /// relative to the pivot, scaled, and centred on the image. Each triangle edge is then drawn
    /// with Line using world x and z as pixel coordinates.
    /// </summary>
    public virtual int export_meshcapture()
    {
        int result;
        if (!this.meshcapture_tool_object)
        {
            result = -1;
        }
        else
        {
            MeshFilter[] mesh_filters = this.meshcapture_tool_object.GetComponentsInChildren<MeshFilter>();
            this.meshcapture_tool_image = new Texture2D(this.meshcapture_tool_image_width, this.meshcapture_tool_image_height);
            Vector3[] points = new Vector3[3];
            Vector3 pivot = default(Vector3);
            // With Clamp wrap mode, SetPixel puts out-of-range coordinates on the border pixels
            // instead of wrapping them to the opposite side.
            this.meshcapture_tool_image.wrapMode = TextureWrapMode.Clamp;
            if (this.meshcapture_tool_pivot)
            {
                pivot = this.meshcapture_tool_pivot.position;
            }
            else
            {
                pivot = this.meshcapture_tool_object.transform.position;
            }
            if (mesh_filters != null)
            {
                // Fills the whole image with the background colour first, so the wire lines are
                // drawn over a known base.
                Color[] pixels = new Color[this.meshcapture_tool_image_width * this.meshcapture_tool_image_height];
                int i = 0;
                while (i < pixels.Length)
                {
                    pixels[i] = this.meshcapture_background_color;
                    i++;
                }
                this.meshcapture_tool_image.SetPixels(pixels);
                int j = 0;
                while (j < mesh_filters.Length)
                {
                    Mesh sharedMesh = ((MeshFilter)mesh_filters[j].GetComponent(typeof(MeshFilter))).sharedMesh;
                    if (sharedMesh)
                    {
                        Vector3[] vertices = sharedMesh.vertices;
                        int[] triangles = sharedMesh.triangles;
                        Transform mesh_transform = mesh_filters[j].gameObject.transform;
                        Vector3[] normals = sharedMesh.normals;
                        for (int k = 0; k < triangles.Length / 3; k++)
                        {
                            int index0 = triangles[k * 3];
                            int index1 = triangles[k * 3 + 1];
                            int index2 = triangles[k * 3 + 2];
                            points[0] = mesh_transform.TransformPoint(vertices[index0]) - pivot;
                            points[1] = mesh_transform.TransformPoint(vertices[index1]) - pivot;
                            points[2] = mesh_transform.TransformPoint(vertices[index2]) - pivot;
                            // Shading uses only the first vertex normal of each triangle. The
                            // whole triangle's edges get one colour.
                            Vector3 vertex_normal = normals[index0];
                            vertex_normal.Normalize();
                            this.color1 = this.meshcapture_tool_color;
                            if (this.meshcapture_tool_shadows)
                            {
                                // The shade is the absolute mean of the normal's components,
                                // multiplied by the tool colour. Example: a normal of (0, 1, 0)
                                // gives 1/3 of the tool colour on each channel.
                                this.color1.r = Mathf.Abs((vertex_normal.x + vertex_normal.y + vertex_normal.z) / 3f);
                                this.color1.g = Mathf.Abs((vertex_normal.x + vertex_normal.y + vertex_normal.z) / 3f);
                                this.color1.b = Mathf.Abs((vertex_normal.x + vertex_normal.y + vertex_normal.z) / 3f);
                                this.color1.r = this.color1.r * this.meshcapture_tool_color.r;
                                this.color1.g = this.color1.g * this.meshcapture_tool_color.g;
                                this.color1.b = this.color1.b * this.meshcapture_tool_color.b;
                            }
                            points[0].x = points[0].x * this.meshcapture_tool_scale;
                            points[0].z = points[0].z * this.meshcapture_tool_scale;
                            points[0].y = points[0].y * this.meshcapture_tool_scale;
                            points[0].x = points[0].x + this.meshcapture_tool_image_width / 2;
                            points[0].z = points[0].z + this.meshcapture_tool_image_height / 2;
                            // y is scaled and offset like the other axes, but the Line calls below
                            // read only x and z.
                            points[0].y = points[0].y + this.meshcapture_tool_image_height / 2;
                            points[1].x = points[1].x * this.meshcapture_tool_scale;
                            points[1].z = points[1].z * this.meshcapture_tool_scale;
                            points[1].y = points[1].y * this.meshcapture_tool_scale;
                            points[1].x = points[1].x + this.meshcapture_tool_image_width / 2;
                            points[1].z = points[1].z + this.meshcapture_tool_image_height / 2;
                            points[1].y = points[1].y + this.meshcapture_tool_image_height / 2;
                            points[2].x = points[2].x * this.meshcapture_tool_scale;
                            points[2].z = points[2].z * this.meshcapture_tool_scale;
                            points[2].y = points[2].y * this.meshcapture_tool_scale;
                            points[2].x = points[2].x + this.meshcapture_tool_image_width / 2;
                            points[2].z = points[2].z + this.meshcapture_tool_image_height / 2;
                            points[2].y = points[2].y + this.meshcapture_tool_image_height / 2;
                            this.Line(this.meshcapture_tool_image, (int)points[0].x, (int)points[0].z, (int)points[1].x, (int)points[1].z, this.color1);
                            this.Line(this.meshcapture_tool_image, (int)points[0].x, (int)points[0].z, (int)points[2].x, (int)points[2].z, this.color1);
                            this.Line(this.meshcapture_tool_image, (int)points[1].x, (int)points[1].z, (int)points[2].x, (int)points[2].z, this.color1);
                        }
                    }
                    j++;
                }
                if (this.meshcapture_tool_save_scale)
                {
                    // Stores the capture scale in the alpha channel of the first four pixels of
                    // row 0, one component of convert_float_to_color's result per pixel. The RGB
                    // of those pixels is kept.
                    Color scale_color = this.convert_float_to_color(this.meshcapture_tool_scale);
                    Color pixel = default(Color);
                    pixel = this.meshcapture_tool_image.GetPixel(0, 0);
                    pixel[3] = scale_color[0];
                    this.meshcapture_tool_image.SetPixel(0, 0, pixel);
                    pixel = this.meshcapture_tool_image.GetPixel(1, 0);
                    pixel[3] = scale_color[1];
                    this.meshcapture_tool_image.SetPixel(1, 0, pixel);
                    pixel = this.meshcapture_tool_image.GetPixel(2, 0);
                    pixel[3] = scale_color[2];
                    this.meshcapture_tool_image.SetPixel(2, 0, pixel);
                    pixel = this.meshcapture_tool_image.GetPixel(3, 0);
                    pixel[3] = scale_color[3];
                    this.meshcapture_tool_image.SetPixel(3, 0, pixel);
                }
                // Uploads all SetPixel and SetPixels changes at once.
                this.meshcapture_tool_image.Apply();
            }
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Integer Bresenham line from (x0, y0) to (x1, y1), both endpoints included. The deltas are
    /// doubled so the half-step start value stays an integer. The axis with the larger delta
    /// advances every step, and the fraction decides when the other axis steps. Example: (0,0) to
    /// (4,2) sets (0,0), (1,1), (2,1), (3,2) and (4,2). It does not call Apply.
    /// </summary>
    public virtual void Line(Texture2D tex, int x0, int y0, int x1, int y1, Color col)
    {
        int dy = y1 - y0;
        int dx = x1 - x0;
        int step_x = 0;
        int step_y = 0;
        if (dy < 0)
        {
            dy = -dy;
            step_y = -1;
        }
        else
        {
            step_y = 1;
        }
        if (dx < 0)
        {
            dx = -dx;
            step_x = -1;
        }
        else
        {
            step_x = 1;
        }
        dy <<= 1;
        dx <<= 1;
        tex.SetPixel(x0, y0, col);
        // When dx equals dy, the else branch runs and steps along y. The loops end only when the
        // stepping coordinate reaches its endpoint exactly.
        if (dx > dy)
        {
            int fraction = dy - (dx >> 1);
            while (x0 != x1)
            {
                if (fraction >= 0)
                {
                    y0 += step_y;
                    fraction -= dx;
                }
                x0 += step_x;
                fraction += dy;
                tex.SetPixel(x0, y0, col);
            }
        }
        else
        {
            int fraction = dx - (dy >> 1);
            while (y0 != y1)
            {
                if (fraction >= 0)
                {
                    x0 += step_x;
                    fraction -= dy;
                }
                y0 += step_y;
                fraction += dx;
                tex.SetPixel(x0, y0, col);
            }
        }
    }

    /// <summary>
    /// Fills the whole texture with one SetPixels call. Unlike texture_fill, it does not call
    /// Apply, so the GPU copy changes only when a caller applies the texture.
    /// </summary>
    public virtual void texture_fill_color(Texture2D texture1, Color color)
    {
        float pixel_count = texture1.width * texture1.height;
        Color[] pixels = new Color[(int)pixel_count];
        int i = 0;
        while (i < pixels.Length)
        {
            pixels[i] = color;
            i++;
        }
        texture1.SetPixels(0, 0, texture1.width, texture1.height, pixels);
    }

    /// <summary>
    /// Resets the placed counter of every tree in the tree-output layers of the current prelayer
    /// only. Other entries in prelayers are not touched.
    /// </summary>
    public virtual void tree_placed_reset()
    {
        for (int i = 0; i < this.prelayer.layer.Count; i++)
        {
            if (this.prelayer.layer[i].output == layer_output_enum.tree)
            {
                for (int j = 0; j < this.prelayer.layer[i].tree_output.tree.Count; j++)
                {
                    this.prelayer.layer[i].tree_output.tree[j].placed = 0;
                }
            }
        }
    }

    /// <summary>
    /// Turns off all six output flags. The generate_begin methods read these flags to decide which
    /// buffers to allocate.
    /// </summary>
    public virtual void disable_outputs()
    {
        this.heightmap_output = false;
        this.color_output = false;
        this.splat_output = false;
        this.tree_output = false;
        this.grass_output = false;
        this.object_output = false;
    }

    /// <summary>
    /// True when any tree map entry has both a map and its load flag set. generate_begin uses this
    /// to let a run start with no layers.
    /// </summary>
    public virtual bool check_treemap()
    {
        for (int i = 0; i < this.settings.treemap.Count; i++)
        {
            if (this.settings.treemap[i].map && this.settings.treemap[i].load)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Grass counterpart of check_treemap, used in the same generate_begin check.
    /// </summary>
    public virtual bool check_grassmap()
    {
        for (int i = 0; i < this.settings.grassmap.Count; i++)
        {
            if (this.settings.grassmap[i].map && this.settings.grassmap[i].load)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Starts a generation run on meshes. It returns -1 when find_mesh fails, -2 when the first
    /// prelayer has no layers, and 1 after generate_mesh_start has run.
    /// </summary>
    public virtual int generate_begin_mesh()
    {
        this.prelayer = this.prelayers[0];
        // Seeding from the seed field makes runs with the same seed produce the same Unity random
        // sequence.
        UnityEngine.Random.seed = this.seed;
        this.prelayer.count_terrain = 0;
        for (int i = 0; i < this.meshes.Count; i++)
        {
            // Drops entries that lack a GameObject, MeshFilter or mesh, or that are inactive. The
            // i-- makes the loop recheck the index that the removal shifted into.
            if (!this.meshes[i].gameObject || !this.meshes[i].meshFilter || !this.meshes[i].mesh || !this.meshes[i].active)
            {
                this.meshes.RemoveAt(i);
                i--;
            }
        }
        this.get_meshes_areas();
        this.calc_total_mesh_area();
        this.get_meshes_minmax_height();
        this.generate_pause = false;
        // Pushes prelayer index 0. This list is appended to on each begin call and is not cleared
        // here.
        this.prelayer_stack.Add(0);
        this.link_placed_reference();
        this.loop_prelayer("(gfc)(slv)(ocr)(asr)(cpo)(ias)(eho)(st)(cmn)(ed)", 0, false);
        int result;
        if (!this.find_mesh())
        {
            result = -1;
        }
        else if (this.prelayer.layer.Count == 0)
        {
            result = -2;
        }
        else
        {
            if (this.prelayers.Count > 1)
            {
                // Set only when there is more than one prelayer. It is never cleared in these
                // methods.
                this.area_stack_enabled = true;
            }
            this.load_raw_heightmaps();
            this.generate_time_start = Time.realtimeSinceStartup;
            this.generate_time = 0f;
            this.tree_number = 0;
            this.auto_speed_time = Time.realtimeSinceStartup;
            this.generate_mesh_start();
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Validates the terrains and allocates per-run buffers before generate_terrain_start runs.
    /// Return codes: -2 means no usable terrains or no layers and no loaded maps. -3, -5, -7 and -8
    /// are splat and detail prototype problems, with preterrain set to the terrain that failed. -1
    /// means find_terrain failed, and 1 means the run started. Early returns leave earlier changes
    /// in place, such as pruned terrains and resized buffers.
    /// </summary>
    public virtual int generate_begin()
    {
        if (this.heightmap_output && !this.color_output && !this.splat_output && !this.tree_output && !this.grass_output && !this.object_output)
        {
            // Only ever set to true here, when the heightmap is the sole enabled output.
            this.only_heightmap = true;
        }
        this.prelayer = this.prelayers[0];
        UnityEngine.Random.seed = this.seed;
        this.prelayer.count_terrain = 0;
        this.generate_world_mode = this.prelayers[0].prearea.active;
        // index_old counts every position visited, including removed entries, so it keeps each
        // terrain's original list position. Example: with A, B, C and B missing its Terrain, C
        // ends at index 1 with index_old 2.
        int index_old = 0;
        for (int i = 0; i < this.terrains.Count; i++)
        {
            this.terrains[i].index = i;
            this.terrains[i].index_old = index_old;
            index_old++;
            if (!this.terrains[i].terrain)
            {
                this.terrains.RemoveAt(i);
                i--;
            }
            else if (!this.terrains[i].terrain.terrainData)
            {
                this.terrains.RemoveAt(i);
                i--;
            }
        }
        this.assign_all_terrain_splat_alpha();
        int result;
        if (this.terrains.Count == 0)
        {
            result = -2;
        }
        else
        {
            this.get_terrains_position();
            for (int j = 0; j < this.terrains.Count; j++)
            {
                this.terrains[j].heightmap_resolution = this.terrains[j].terrain.terrainData.heightmapResolution;
                this.terrains[j].splatmap_resolution = this.terrains[j].terrain.terrainData.alphamapResolution;
                this.terrains[j].detail_resolution = this.terrains[j].terrain.terrainData.detailResolution;
                if (this.terrains[j].prearea.resolution_mode == resolution_mode_enum.automatic_step)
                {
                    this.select_automatic_step_resolution(this.terrains[j], this.terrains[j].prearea);
                }
                this.set_area_resolution(this.terrains[j], this.terrains[j].prearea);
                // area_old keeps the rounded area before any world offset or half-step padding is
                // added below.
                this.terrains[j].prearea.round_area_to_step(this.terrains[j].prearea.area);
                this.terrains[j].prearea.area_old = this.terrains[j].prearea.area;
                if (!this.world_output)
                {
                    // Rect y holds world z here, so the terrain's transform z offsets area.y.
                    this.terrains[j].prearea.area.x = this.terrains[j].prearea.area.x + this.terrains[j].terrain.transform.position.x;
                    this.terrains[j].prearea.area.y = this.terrains[j].prearea.area.y + this.terrains[j].terrain.transform.position.z;
                }
                if (!this.object_output)
                {
                    // Without object output, the area grows by half a step on its right (xMax) and
                    // bottom (yMin) edges.
                    this.terrains[j].prearea.area.xMax = this.terrains[j].prearea.area.xMax + this.terrains[j].prearea.step.x / 2f;
                    this.terrains[j].prearea.area.yMin = this.terrains[j].prearea.area.yMin - this.terrains[j].prearea.step.y / 2f;
                }
                if (this.color_output)
                {
                    this.terrains[j].color_length = 3;
                    this.terrains[j].color = new float[3];
                    this.terrains[j].color_layer = new float[3];
                }
                if (this.splat_output)
                {
                    this.terrains[j].splat_length = this.terrains[j].terrain.terrainData.splatPrototypes.Length;
                    // Zero splat prototypes fails with -3 and exactly one fails with -5. A terrain
                    // with fewer prototypes than the first terrain fails with -7.
                    if (this.terrains[j].splat_length == 0 && (this.color_output || this.splat_output))
                    {
                        this.preterrain = this.terrains[j];
                        return -3;
                    }
                    if (this.terrains[j].splat_length == 1 && this.splat_output)
                    {
                        this.preterrain = this.terrains[j];
                        return -5;
                    }
                    if (this.terrains[j].splat_length < this.terrains[0].splat_length)
                    {
                        this.preterrain = this.terrains[j];
                        return -7;
                    }
                    this.terrains[j].splat = new float[this.terrains[j].splat_length];
                    this.terrains[j].splat_calc = new float[this.terrains[j].splat_length];
                    // Rounded up to a multiple of 4 to match the four channels of each alpha
                    // texture. Example: 5 prototypes gives ceil(1.25) * 4 = 8.
                    this.terrains[j].splat_layer = new float[(int)(Mathf.Ceil(this.terrains[j].splat_length / 4f) * 4f)];
                }
                if (this.button_export && !this.export_texture)
                {
                    // Created only once, while no export texture exists. Its size is the first
                    // terrain's area resolution.
                    this.export_texture = new Texture2D((int)this.terrains[0].prearea.resolution, (int)this.terrains[0].prearea.resolution, TextureFormat.RGB24, false);
                }
                if (this.grass_output)
                {
                    // Every terrain needs at least as many detail prototypes as the first one,
                    // because grass_detail below is sized from the first terrain.
                    if (this.terrains[j].terrain.terrainData.detailPrototypes.Length < this.terrains[0].terrain.terrainData.detailPrototypes.Length)
                    {
                        this.preterrain = this.terrains[j];
                        return -8;
                    }
                    this.terrains[j].grass = new float[this.terrains[j].terrain.terrainData.detailPrototypes.Length];
                }
            }
            if (this.heightmap_output)
            {
                // One shared heights buffer, sized by the first terrain's heightmap resolution.
                this.heights = new float[this.terrains[0].terrain.terrainData.heightmapResolution, this.terrains[0].terrain.terrainData.heightmapResolution];
            }
            if (this.grass_output)
            {
                this.grass_detail = new detail_class[this.terrains[0].terrain.terrainData.detailPrototypes.Length];
                for (int k = 0; k < this.grass_detail.Length; k++)
                {
                    this.grass_detail[k] = new detail_class();
                    this.grass_detail[k].detail = new int[(int)this.terrains[0].detail_resolution, (int)this.terrains[0].detail_resolution];
                }
                this.grass_resolution_old = (int)this.preterrain.detail_resolution;
            }
            this.generate_pause = false;
            this.prelayer_stack.Add(0);
            this.link_placed_reference();
            this.loop_prelayer("(gfc)(slv)(ocr)(asr)(cpo)(ias)(eho)(st)(cmn)(ed)", 0, false);
            if (!this.find_terrain(true))
            {
                result = -1;
            }
            else
            {
                // preterrain becomes the terrain that prelayer.count_terrain points to after
                // find_terrain.
                this.preterrain = this.terrains[this.prelayer.count_terrain];
                this.load_raw_heightmaps();
                if (!this.heightmap_output_layer)
                {
                    this.heightmap_output = false;
                }
                // A run with no layers can still go ahead when tree output is on and a tree map is
                // loaded, or when grass output is on and a grass map is loaded.
                if (this.prelayer.layer.Count == 0 && (!this.tree_output || !this.check_treemap()) && (!this.grass_output || !this.check_grassmap()))
                {
                    result = -2;
                }
                else
                {
                    if (this.prelayers.Count > 1)
                    {
                        this.area_stack_enabled = true;
                    }
                    this.generate_time_start = Time.realtimeSinceStartup;
                    this.generate_time = 0f;
                    this.tree_number = 0;
                    this.auto_speed_time = Time.realtimeSinceStartup;
                    this.generate_terrain_start();
                    result = 1;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Shorter start path for heights only. It forces only_heightmap and runs no terrain pruning,
    /// buffer allocation, loop_prelayer or link_placed_reference. tree_number is not reset. It
    /// returns -1 when find_terrain fails and 1 once generate_terrain_start has run.
    /// </summary>
    public virtual int GenerateHeightmapBegin()
    {
        this.only_heightmap = true;
        this.prelayer = this.prelayers[0];
        UnityEngine.Random.seed = this.seed;
        this.prelayer.count_terrain = 0;
        this.generate_world_mode = this.prelayers[0].prearea.active;
        this.generate_pause = false;
        this.prelayer_stack.Add(0);
        int result;
        if (!this.find_terrain(true))
        {
            result = -1;
        }
        else
        {
            this.preterrain = this.terrains[this.prelayer.count_terrain];
            this.load_raw_heightmaps();
            if (!this.heightmap_output_layer)
            {
                this.heightmap_output = false;
            }
            if (this.prelayers.Count > 1)
            {
                this.area_stack_enabled = true;
            }
            this.generate_time_start = Time.realtimeSinceStartup;
            this.generate_time = 0f;
            this.auto_speed_time = Time.realtimeSinceStartup;
            this.generate_terrain_start();
            result = 1;
        }
        return result;
    }
}
