using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

// The preparation walk over the layer stacks, the deep copies, the values that filters read
// (images, raw files, subfilters, noise, rotation), smoothing, the smooth-tool popup, the images of
// tiled terrains, the detail prototypes of all terrains and the float packing of the mesh capture.
public partial class terraincomposer_save : MonoBehaviour
{
	// The tags of the loop_prelayer call being walked; empty outside one.
	string loop_command = string.Empty;

	// script and script_base are read and set nowhere else: the component is its own base.
	void Awake()
	{
		script = this;
		if (!script_base) script_base = this;
	}

	//-----------------------------------
	//PREPARATION WALK
	//-----------------------------------
	/// <summary>
	/// Walks the layer stack at prelayer_index, its layers, their filters and the stacks that
	/// their objects own, doing what each tag of command asks: (asr) keeps each stack's area and
	/// step as area_old and step_old; (eho) sets heightmap_output_layer when a heightmap layer is
	/// found; (cpo) clears the placed counts of the objects; (ocr) rebuilds each object's child
	/// list; (slv) sizes the last-value rows of the filters that keep them; (ias) points tiled
	/// (MultiTerrain) images at the first terrain; (ssc) gives each terrain its colour map (splat
	/// 0) as ColorGlobal, the texture a colour output writes. (gfc), (st), (cmn) and (ed) do
	/// nothing here, and nothing reads the last argument.
	/// </summary>
	public virtual void loop_prelayer(string command, int prelayer_index, bool b)
	{
		loop_command = command;
		if (command.IndexOf("(eho)") != -1) heightmap_output_layer = false;
		if (command.IndexOf("(ias)") != -1) set_image_terrain_mode(0);
		if (command.IndexOf("(ssc)") != -1 && settings.colormap)
		{
			for (int i = 0; i < terrains.Count; i++)
				if (terrains[i].splatPrototypes.Count > 0) terrains[i].ColorGlobal = terrains[i].splatPrototypes[0].texture;
		}
		loop_prelayer_walk(prelayer_index);
		loop_command = string.Empty;
	}

	void loop_prelayer_walk(int prelayer_index)
	{
		area_class prearea = prelayers[prelayer_index].prearea;
		if (loop_command.IndexOf("(asr)") != -1)
		{
			prearea.area_old = prearea.area;
			prearea.step_old = prearea.step;
		}
		for (int i = 0; i < prelayers[prelayer_index].layer.Count; i++) loop_layer(prelayers[prelayer_index].layer[i], prelayer_index);
	}

	/// <summary>
	/// The layer part of the loop_prelayer walk (prelayer_index is the stack holding the layer):
	/// the layer, its filters and its trees' filters, and its objects with the stacks they own.
	/// Outside a walk there is no tag to do, so erase_layer's call (-1, no stack) changes nothing.
	/// </summary>
	public virtual void loop_layer(layer_class layer, int prelayer_index)
	{
		if (loop_command == string.Empty) return;
		if (loop_command.IndexOf("(eho)") != -1 && layer.output == layer_output_enum.heightmap) heightmap_output_layer = true;
		for (int i = 0; i < layer.prefilter.filter_index.Count; i++) loop_filter(filter[layer.prefilter.filter_index[i]]);
		for (int t = 0; t < layer.tree_output.tree.Count; t++)
			for (int i = 0; i < layer.tree_output.tree[t].prefilter.filter_index.Count; i++) loop_filter(filter[layer.tree_output.tree[t].prefilter.filter_index[i]]);
		if (loop_command.IndexOf("(cpo)") != -1) layer.object_output.placed = 0;
		for (int i = 0; i < layer.object_output.@object.Count; i++)
		{
			object_class object1 = layer.object_output.@object[i];
			if (loop_command.IndexOf("(cpo)") != -1)
			{
				object1.placed = 0;
				object1.placed_prelayer = 0;
			}
			if (loop_command.IndexOf("(ocr)") != -1)
			{
				object1.object_child.Clear();
				create_object_child_list(object1);
			}
			if (object1.prelayer_created) loop_prelayer_walk(object1.prelayer_index);
		}
	}

	// (slv): a row of last values as wide as the widest area in samples, plus the last value of x.
	void loop_filter(filter_class filter1)
	{
		if (loop_command.IndexOf("(slv)") == -1 || !filter1.last_value_declared) return;
		int columns = 0;
		for (int i = 0; i < terrains.Count; i++)
			if (terrains[i].prearea.step.x > 0) columns = Mathf.Max(columns, (int)(terrains[i].prearea.area.width / terrains[i].prearea.step.x));
		for (int i = 0; i < prelayers.Count; i++)
			if (prelayers[i].prearea.step.x > 0) columns = Mathf.Max(columns, (int)(prelayers[i].prearea.area.width / prelayers[i].prearea.step.x));
		filter1.last_value_y = new float[columns + 2];
		filter1.last_value_x = new float[1];
	}

	/// <summary>
	/// Each object's placed reference (object2, under which set_object_child puts the children of
	/// an object) is linked to the object it places (object1): the generation makes no copies.
	/// </summary>
	public virtual void link_placed_reference()
	{
		for (int i = 0; i < prelayers.Count; i++)
			for (int j = 0; j < prelayers[i].layer.Count; j++)
				for (int k = 0; k < prelayers[i].layer[j].object_output.@object.Count; k++)
					prelayers[i].layer[j].object_output.@object[k].object2 = prelayers[i].layer[j].object_output.@object[k].object1;
	}

	/// <summary>The height span of the meshes, from the lowest to the highest point of their bounds.</summary>
	public virtual void get_meshes_minmax_height()
	{
		float min = float.MaxValue;
		float max = float.MinValue;
		for (int i = 0; i < meshes.Count; i++)
		{
			Bounds bounds = meshes[i].mesh.bounds;
			float y = meshes[i].gameObject.transform.position.y + bounds.center.y;
			min = Mathf.Min(min, y - bounds.extents.y);
			max = Mathf.Max(max, y + bounds.extents.y);
		}
		meshes_heightscale = max - min;
	}

	//-----------------------------------
	//COPIES
	//-----------------------------------
	// A field-by-field copy; the copy methods then replace what must not be shared.
	static T clone<T>(T source)
	{
		return (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(source, null);
	}

	static value_class copy_value(value_class value1)
	{
		value_class value2 = new value_class();
		value2.value = new List<float>(value1.value);
		value2.active = new List<bool>(value1.active);
		value2.curve = new AnimationCurve(value1.curve.keys);
		return value2;
	}

	/// <summary>
	/// A deep copy of a layer: its filters and subfilters (its own and its trees') become new
	/// entries of the shared lists, and its outputs, colour ranges, curves and objects are new
	/// objects. Objects keep the layer stacks they own. The copy is always whole, whatever the
	/// flags say (replace_layer passes true for both).
	/// </summary>
	public virtual layer_class copy_layer(layer_class layer1, bool copy_filters, bool copy_objects)
	{
		layer_class layer2 = clone(layer1);
		layer2.prefilter = copy_prefilter(layer1.prefilter);

		layer2.tree_output = clone(layer1.tree_output);
		layer2.tree_output.tree_value = copy_value(layer1.tree_output.tree_value);
		layer2.tree_output.tree = layer1.tree_output.tree.ConvertAll(copy_tree);

		layer2.object_output = clone(layer1.object_output);
		layer2.object_output.object_value = copy_value(layer1.object_output.object_value);
		layer2.object_output.@object = layer1.object_output.@object.ConvertAll(copy_object);

		layer2.color_output = clone(layer1.color_output);
		layer2.color_output.precolor_range = layer1.color_output.precolor_range.ConvertAll(copy_precolor_range);

		layer2.splat_output = clone(layer1.splat_output);
		layer2.splat_output.splat = new List<int>(layer1.splat_output.splat);
		layer2.splat_output.splat_value = copy_value(layer1.splat_output.splat_value);
		layer2.splat_output.curves = layer1.splat_output.curves.ConvertAll(copy_animation_curve);
		layer2.splat_output.splat_custom = layer1.splat_output.splat_custom.ConvertAll(copy_splat_custom);

		layer2.grass_output = clone(layer1.grass_output);
		layer2.grass_output.grass = layer1.grass_output.grass.ConvertAll(clone);
		layer2.grass_output.grass_calc = new List<float>(layer1.grass_output.grass_calc);
		layer2.grass_output.grass_value = copy_value(layer1.grass_output.grass_value);
		layer2.grass_output.curves = layer1.grass_output.curves.ConvertAll(copy_animation_curve);
		return layer2;
	}

	tree_class copy_tree(tree_class tree1)
	{
		tree_class tree2 = clone(tree1);
		tree2.prefilter = copy_prefilter(tree1.prefilter);
		tree2.precolor_range = copy_precolor_range(tree1.precolor_range);
		return tree2;
	}

	static object_class copy_object(object_class object1)
	{
		object_class object2 = clone(object1);
		object2.object_child = new List<object_class>(object1.object_child);
		return object2;
	}

	static splat_custom_class copy_splat_custom(splat_custom_class custom1)
	{
		splat_custom_class custom2 = clone(custom1);
		custom2.value = new List<float>(custom1.value);
		return custom2;
	}

	/// <summary>
	/// A copy of each filter of the prefilter, with its subfilters, is added to the shared lists;
	/// the new prefilter holds the copies' indices.
	/// </summary>
	public virtual prefilter_class copy_prefilter(prefilter_class prefilter1)
	{
		prefilter_class prefilter2 = clone(prefilter1);
		prefilter2.filter_index = new List<int>();
		for (int i = 0; i < prefilter1.filter_index.Count; i++)
		{
			filter_class filter1 = filter[prefilter1.filter_index[i]];
			filter_class filter2 = clone(filter1);
			filter2.precurve_list = filter1.precurve_list.ConvertAll(copy_animation_curve);
			filter2.precurve_x_left = copy_animation_curve(filter1.precurve_x_left);
			filter2.precurve_x_right = copy_animation_curve(filter1.precurve_x_right);
			filter2.precurve_y = copy_animation_curve(filter1.precurve_y);
			filter2.precurve_z_left = copy_animation_curve(filter1.precurve_z_left);
			filter2.precurve_z_right = copy_animation_curve(filter1.precurve_z_right);
			filter2.preimage = copy_image(filter1.preimage);
			filter2.raw = copy_raw(filter1.raw);
			if (filter1.last_value_y != null) filter2.last_value_y = (float[])filter1.last_value_y.Clone();
			if (filter1.last_value_x != null) filter2.last_value_x = (float[])filter1.last_value_x.Clone();
			filter2.presubfilter = clone(filter1.presubfilter);
			filter2.presubfilter.subfilter_index = new List<int>();
			for (int j = 0; j < filter1.presubfilter.subfilter_index.Count; j++)
			{
				subfilter_class subfilter1 = subfilter[filter1.presubfilter.subfilter_index[j]];
				subfilter_class subfilter2 = clone(subfilter1);
				subfilter2.precurve_list = subfilter1.precurve_list.ConvertAll(copy_animation_curve);
				subfilter2.preimage = copy_image(subfilter1.preimage);
				subfilter2.raw = copy_raw(subfilter1.raw);
				subfilter.Add(subfilter2);
				filter2.presubfilter.subfilter_index.Add(subfilter.Count - 1);
			}
			filter.Add(filter2);
			prefilter2.filter_index.Add(filter.Count - 1);
		}
		return prefilter2;
	}

	image_class copy_image(image_class image1)
	{
		image_class image2 = clone(image1);
		image2.image = new List<Texture2D>(image1.image);
		image2.precolor_range = copy_precolor_range(image1.precolor_range);
		return image2;
	}

	static raw_class copy_raw(raw_class raw1)
	{
		if (raw1 == null) return null;
		raw_class raw2 = clone(raw1);
		raw2.file_index = new List<int>(raw1.file_index);
		raw2.area = new List<Rect>(raw1.area);
		raw2.conversion = new List<Vector2>(raw1.conversion);
		return raw2;
	}

	public virtual precolor_range_class copy_precolor_range(precolor_range_class precolor_range1)
	{
		precolor_range_class precolor_range2 = clone(precolor_range1);
		precolor_range2.color_range = precolor_range1.color_range.ConvertAll(clone);
		precolor_range2.color_range_value = copy_value(precolor_range1.color_range_value);
		precolor_range2.curve_red = new AnimationCurve(precolor_range1.curve_red.keys);
		precolor_range2.curve_green = new AnimationCurve(precolor_range1.curve_green.keys);
		precolor_range2.curve_blue = new AnimationCurve(precolor_range1.curve_blue.keys);
		return precolor_range2;
	}

	public virtual animation_curve_class copy_animation_curve(animation_curve_class curve1)
	{
		animation_curve_class curve2 = clone(curve1);
		curve2.curve = new AnimationCurve(curve1.curve.keys);
		curve2.default_curve = new AnimationCurve(curve1.default_curve.keys);
		return curve2;
	}

	/// <summary>
	/// A copy of a terrain entry's settings: size, resolutions, area, render and grass settings and
	/// its own prototype lists. The live Terrain, its neighbours and the generation buffers are not
	/// copied.
	/// </summary>
	public virtual terrain_class copy_terrain(terrain_class preterrain1)
	{
		terrain_class preterrain2 = clone(preterrain1);
		preterrain2.terrain = null;
		preterrain2.name = "";
		preterrain2.prearea = clone(preterrain1.prearea);
		preterrain2.splatPrototypes = preterrain1.splatPrototypes.ConvertAll(clone);
		preterrain2.treePrototypes = preterrain1.treePrototypes.ConvertAll(clone);
		preterrain2.detailPrototypes = preterrain1.detailPrototypes.ConvertAll(clone);
		preterrain2.colormap = clone(preterrain1.colormap);
		preterrain2.neighbor = new neighbor_class();
		preterrain2.neighbors = new terrain_class[4];
		preterrain2.splat_alpha = null;
		preterrain2.splat = preterrain2.splat_calc = preterrain2.splat_layer = null;
		preterrain2.color = preterrain2.color_layer = preterrain2.grass = null;
		preterrain2.ColorGlobal = null;
		preterrain2.objectParent = null;
		preterrain2.script_terrainDetail = null;
		return preterrain2;
	}

	//-----------------------------------
	//FILTER INPUTS
	//-----------------------------------
	/// <summary>
	/// The colour of the selected image at the local position x, y of the current terrain, the
	/// image stretched over the terrain. output_pos is where the colour lies in the first of the
	/// image's colour ranges that holds it (0 in none), or its brightness when it has none.
	/// </summary>
	public virtual Color calc_image_value(image_class preimage1, float x, float y)
	{
		Texture2D image1 = preimage1.image[preimage1.image_number];
		int px = Mathf.Clamp((int)(x / preterrain.rect.width * image1.width), 0, image1.width - 1);
		int py = Mathf.Clamp((int)(y / preterrain.rect.height * image1.height), 0, image1.height - 1);
		Color color1 = image1.GetPixel(px, py);
		List<color_range_class> ranges = preimage1.precolor_range.color_range;
		if (ranges.Count == 0)
		{
			preimage1.output_pos = (color1.r + color1.g + color1.b) / 3f;
		}
		else
		{
			preimage1.output_pos = 0f;
			for (int i = 0; i < ranges.Count; i++)
			{
				if (color_in_range(color1, ranges[i].color_start, ranges[i].color_end))
				{
					preimage1.output_pos = calc_color_pos(color1, ranges[i].color_start, ranges[i].color_end);
					break;
				}
			}
		}
		return color1;
	}

	/// <summary>
	/// output_pos is the height (0..1) at x, y in the raw file of the current terrain (the first
	/// file for the first terrain, and so on; the last one for the terrains beyond), read as
	/// little-endian 16-bit samples from the mapping that set_raw_auto_scale made.
	/// </summary>
	public virtual void calc_raw_value(raw_class raw1, float x, float y)
	{
		int file_number = Mathf.Min(preterrain.index, raw1.file_index.Count - 1);
		raw_file_class file1 = raw_files[raw1.file_index[file_number]];
		int width = (int)file1.resolution.x;
		int px = Mathf.Clamp(Mathf.RoundToInt((x - raw1.area[file_number].x) * raw1.conversion[file_number].x), 0, width - 1);
		int py = Mathf.Clamp(Mathf.RoundToInt((y - raw1.area[file_number].y) * raw1.conversion[file_number].y), 0, (int)file1.resolution.y - 1);
		int i = (py * width + px) * 2;
		raw1.output_pos = (file1.bytes[i] + file1.bytes[i + 1] * 256) / 65535f;
	}

	/// <summary>
	/// An active subfilter reads its source at the current sample (height, steepness, the value
	/// so far, its image or raw file, or a random value; 1 for the others), runs its curves and
	/// adds the result to subfilter_value when the filter builds its weight up
	/// (sub_strength_set), or multiplies it in otherwise.
	/// </summary>
	public virtual void calc_subfilter_value(filter_class filter1, subfilter_class subfilter1, float counter_y, float x)
	{
		if (!subfilter1.active) return;
		float value1 = 1f;
		switch (subfilter1.type)
		{
			case condition_type_enum.Elevation: value1 = height; break;
			case condition_type_enum.Steepness: value1 = degree / 90f; break;
			case condition_type_enum.Current: value1 = filter_value; break;
			case condition_type_enum.Image:
				calc_image_value(subfilter1.preimage, layer_x, layer_y);
				value1 = subfilter1.preimage.output_pos;
				break;
			case condition_type_enum.RawHeightmap:
				calc_raw_value(subfilter1.raw, layer_x, layer_y);
				value1 = subfilter1.raw.output_pos;
				break;
			case condition_type_enum.Random: value1 = Random.Range(0f, 1f); break;
		}
		for (int i = 0; i < subfilter1.precurve_list.Count; i++) value1 = subfilter1.precurve_list[i].curve.Evaluate(value1);
		if (filter1.sub_strength_set) subfilter_value += value1;
		else subfilter_value *= value1;
	}

	/// <summary>
	/// Perlin noise of 0..1 at (x + offset_x, y + offset_y) times frequency, over detail octaves
	/// (at least one), each at twice the frequency and detail_strength times the amplitude of the
	/// one before, the sum scaled back to 0..1.
	/// </summary>
	public virtual float perlin_noise(float x, float y, float offset_x, float offset_y, float frequency, float detail, float detail_strength)
	{
		float total = 0f;
		float amplitude = 1f;
		float amplitudes = 0f;
		int octaves = Mathf.Max(1, (int)detail);
		for (int i = 0; i < octaves; i++)
		{
			total += Mathf.PerlinNoise((x + offset_x) * frequency, (y + offset_y) * frequency) * amplitude;
			amplitudes += amplitude;
			amplitude *= detail_strength;
			frequency *= 2f;
		}
		return total / amplitudes;
	}

	/// <summary>
	/// The point (x, y) on the ground plane (world x and z) turned about (center_x, center_y) by
	/// angle degrees, as a rotation of angle about the world y axis turns it.
	/// </summary>
	public virtual Vector2 calc_rotation_pixel(float x, float y, float center_x, float center_y, float angle)
	{
		float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
		float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
		float dx = x - center_x;
		float dy = y - center_y;
		return new Vector2(center_x + dx * cos + dy * sin, center_y - dx * sin + dy * cos);
	}

	//-----------------------------------
	//TERRAINS
	//-----------------------------------
	/// <summary>
	/// Smooths the terrain's heights smooth_tool_repeat times: each height moves by strength
	/// toward the mean of the heights around it (itself included); in advanced mode strength is
	/// also weighed by the smooth tool's height curve at that height.
	/// </summary>
	public virtual void smooth_terrain(terrain_class preterrain1, float strength)
	{
		TerrainData data = preterrain1.terrain.terrainData;
		int resolution1 = data.heightmapResolution;
		float[,] heights1 = data.GetHeights(0, 0, resolution1, resolution1);
		for (int r = 0; r < smooth_tool_repeat; r++)
		{
			float[,] heights2 = new float[resolution1, resolution1];
			for (int y = 0; y < resolution1; y++)
			{
				for (int x = 0; x < resolution1; x++)
				{
					float sum = 0f;
					int count = 0;
					for (int j = Mathf.Max(0, y - 1); j <= Mathf.Min(resolution1 - 1, y + 1); j++)
					{
						for (int i = Mathf.Max(0, x - 1); i <= Mathf.Min(resolution1 - 1, x + 1); i++)
						{
							sum += heights1[j, i];
							count++;
						}
					}
					float strength1 = strength;
					if (smooth_tool_advanced) strength1 *= smooth_tool_height_curve.curve.Evaluate(heights1[y, x]);
					heights2[y, x] = heights1[y, x] + (sum / count - heights1[y, x]) * strength1;
				}
			}
			heights1 = heights2;
		}
		data.SetHeights(0, 0, heights1);
	}

	/// <summary>The smooth tool's terrain popup: one entry per terrain, its name or "Terrain" and its place.</summary>
	public virtual void set_smooth_tool_terrain_popup()
	{
		smooth_tool_terrain = new string[terrains.Count];
		for (int i = 0; i < terrains.Count; i++)
			smooth_tool_terrain[i] = terrains[i].terrain ? terrains[i].terrain.name : "Terrain" + i;
		if (smooth_tool_terrain_select > terrains.Count - 1) smooth_tool_terrain_select = Mathf.Max(0, terrains.Count - 1);
	}

	/// <summary>Filters and subfilters whose images are tiled (MultiTerrain) take the image of this terrain.</summary>
	public virtual void set_image_terrain_mode(int terrain_index)
	{
		for (int i = 0; i < filter.Count; i++)
			if (filter[i].preimage.image_mode == image_mode_enum.MultiTerrain) filter[i].preimage.image_number = terrain_index;
		for (int i = 0; i < subfilter.Count; i++)
			if (subfilter[i].preimage.image_mode == image_mode_enum.MultiTerrain) subfilter[i].preimage.image_number = terrain_index;
	}

	/// <summary>As set_all_terrain_trees does for trees: the terrain's detail prototypes go to every terrain.</summary>
	public virtual void set_all_terrain_details(terrain_class preterrain1)
	{
		set_terrain_details(preterrain1);
		for (int t = 0; t < terrains.Count; t++)
		{
			if (terrains[t].terrain)
			{
				terrains[t].terrain.terrainData.detailPrototypes = preterrain1.terrain.terrainData.detailPrototypes;
				// get_terrain_details reads an entry as a mesh only where the stored one says so.
				terrains[t].detailPrototypes = preterrain1.detailPrototypes.ConvertAll(clone);
				get_terrain_details(terrains[t]);
				terrains[t].color_terrain = new Color(0.5f, 1, 0.5f);
				check_synchronous_terrain_detail(terrains[t]);
			}
		}
	}

	/// <summary>
	/// As check_synchronous_terrain_trees does for trees: whether the stored detail prototypes are
	/// the terrain's (the same count, and each the same mesh or texture and bend factor).
	/// </summary>
	public virtual void check_synchronous_terrain_detail(terrain_class preterrain1)
	{
		if (preterrain1.terrain && preterrain1.terrain.terrainData)
		{
			bool synchronous = true;
			DetailPrototype[] details = preterrain1.terrain.terrainData.detailPrototypes;
			if (preterrain1.detailPrototypes.Count != details.Length)
			{
				synchronous = false;
			}
			else
			{
				for (int t = 0; t < details.Length; t++)
				{
					detailPrototype_class detail1 = preterrain1.detailPrototypes[t];
					if (detail1.usePrototypeMesh ? detail1.prototype != details[t].prototype : detail1.prototypeTexture != details[t].prototypeTexture)
					{
						synchronous = false;
						break;
					}
					if (detail1.bendFactor != details[t].bendFactor)
					{
						synchronous = false;
						break;
					}
				}
			}
			preterrain1.detail_synchronous = synchronous;
		}
	}

	/// <summary>The four bytes of the float, each as a channel of 0..1 (byte / 255), so it can be read back exactly.</summary>
	public virtual Color convert_float_to_color(float value)
	{
		byte[] bytes = System.BitConverter.GetBytes(value);
		return new Color(bytes[0] / 255f, bytes[1] / 255f, bytes[2] / 255f, bytes[3] / 255f);
	}
}
