/*
 * Evaluates one terrain filter at a sample point and applies its result to the running layer
 * state. It also holds two helpers: one gathers an object's child objects from its prelayer, and
 * the other passes rotation and parent down to those children. calc_filter_value works only
 * through shared fields of the component. It reads per-point state such as height, degree, normal,
 * layer_x, layer_y, map_x, map_y, heightmap_x, heightmap_y, current_layer and preterrain, which
 * must already describe the current point. It writes filter_value, filter_combine, subfilter_value
 * and the preterrain colour, splat and grass arrays. Within one call the value moves through
 * source selection, precurves, subfilters, combine handling, per-output precalculation and then
 * the operator in filter.output. filter_value and the combine fields carry over between calls, so
 * the order in which a layer's filters run changes the result.
 */
using UnityEngine;

public partial class terraincomposer_save : MonoBehaviour
{
    /// <summary>
    /// Copies the rotation into every child entry. Children without place_maximum_total get
    /// placed_prelayer reset to 0, so their count restarts on each call, while the others keep
    /// counting. The parent is set to object2's transform only for entries that have no parent or
    /// whose parent this method assigned earlier. Entries with parent_set false and an existing
    /// parent keep that parent.
    /// </summary>
    public virtual void set_object_child(object_class @object, Vector3 rotation)
    {
        for (int i = 0; i < @object.object_child.Count; i++)
        {
            @object.object_child[i].parent_rotation = rotation;
            if (!@object.object_child[i].place_maximum_total)
            {
                @object.object_child[i].placed_prelayer = 0;
            }
            // The Transform test uses Unity's object truthiness, so a missing or destroyed parent
            // counts as no parent. Because parent_set stays true once assigned, those entries are
            // re-pointed on every call.
            if (!@object.object_child[i].parent || @object.object_child[i].parent_set)
            {
                @object.object_child[i].parent = @object.object2.transform;
                @object.object_child[i].parent_set = true;
            }
        }
    }

    /// <summary>
    /// Collects child objects from the object's own prelayer. Every layer whose output is object
    /// adds all entries of its object_output list, in layer order and then list order.
    /// prelayer_index is read only when prelayer_created is true; otherwise nothing is added. The
    /// list is appended to and never cleared here, so existing entries stay and a second call adds
    /// the same entries again.
    /// </summary>
    public virtual void create_object_child_list(object_class @object)
    {
        if (@object.prelayer_created)
        {
            for (int i = 0; i < prelayers[@object.prelayer_index].layer.Count; i++)
            {
                if (prelayers[@object.prelayer_index].layer[i].output == layer_output_enum.@object)
                {
                    for (int i2 = 0; i2 < prelayers[@object.prelayer_index].layer[i].object_output.@object.Count; i2++)
                    {
                        // The same object entry can appear more than once if several layers list
                        // it, because entries are added as they are found without any check.
                        @object.object_child.Add(prelayers[@object.prelayer_index].layer[i].object_output.@object[i2]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// x is the horizontal sample position in area coordinates. It is used for ray origins, for the
    /// Sine source, for noise and for the last_value column. counter_y is the row position used for
    /// noise lookup. Nothing is returned. The filter's effect appears in filter_value for the
    /// layer's scalar, in filter_combine for combine chains, and in the preterrain arrays for
    /// colour, splat and grass output.
    /// </summary>
    public virtual void calc_filter_value(filter_class filter, float counter_y, float x)
    {
        // These locals last for one call. splatmap_image records that an image filter's channels
        // go straight into mapped splats instead of through splat_calc.
        float curve2_value = 0f;
        Color output_color = default;
        float amplitude = 0f;
        Color image_color = default;
        // filter_input starts at 0 on every call, so a source branch that sets nothing feeds 0
        // into the precurves. Examples are Current on a non-height layer in simple mode,
        // RandomRange outside its range, and an image without output. filter_strength is copied
        // from the filter so that RayCast Height can zero it for this call without changing the
        // stored setting.
        filter_input = 0f;
        filter_strength = filter.strength;
        bool splatmap_image = false;
        // Generator filters read a source from the terrain state. Math filters compute a function
        // of x. Any other device leaves filter_input at 0.
        if (filter.device == filter_devices_enum.Generator)
        {
            switch (filter.type)
            {
                case condition_type_enum.Elevation:
                    // height is taken as stored in the shared field. No scaling happens here, so
                    // precurves receive whatever range the caller placed in it.
                    filter_input = height;
                    break;
                // Current reads the value built so far. In Advanced mode that is filter_value
                // alone. In simple mode on a height layer it is filter_value plus the heightmap
                // sample, which is the same sum that simple change mode writes back into heights.
                case condition_type_enum.Current:
                    if (filter.change_mode == change_mode_enum.Advanced)
                    {
                        filter_input = filter_value;
                    }
                    else if (current_layer.output == layer_output_enum.height)
                    {
                        filter_input = filter_value + heights[heightmap_y, heightmap_x];
                    }
                    break;
                case condition_type_enum.Always:
                    // The input is the constant curve_position, so the result depends only on
                    // precurves, subfilters and the output settings.
                    filter_input = filter.curve_position;
                    break;
                case condition_type_enum.Steepness:
                    // Slope in degrees becomes a fraction of a right angle: 0° gives 0, 45° gives
                    // 0.5 and 90° gives 1.
                    filter_input = degree / 90f;
                    break;
                case condition_type_enum.Direction:
                    {
                        // The normal is split by the sign of x and z so each side can have its own
                        // curve. For normal (0.5, 0.8, -0.3), the code evaluates precurve_x_right
                        // at 0.5, precurve_z_left at -0.3 and precurve_y at 0.8.
                        float direction_x = 0f;
                        float direction_y = 0f;
                        float direction_z = 0f;
                        if (normal.x >= 0f)
                        {
                            direction_x = filter.precurve_x_right.curve.Evaluate(normal.x);
                        }
                        else
                        {
                            direction_x = filter.precurve_x_left.curve.Evaluate(normal.x);
                        }
                        if (normal.z >= 0f)
                        {
                            direction_z = filter.precurve_z_right.curve.Evaluate(normal.z);
                        }
                        else
                        {
                            direction_z = filter.precurve_z_left.curve.Evaluate(normal.z);
                        }
                        direction_y = filter.precurve_y.curve.Evaluate(normal.y);
                        // The three curve values are summed without clamping, so the input can
                        // fall outside 0..1 before the precurves.
                        filter_input = direction_x + direction_y + direction_z;
                        break;
                    }
                case condition_type_enum.Image:
                    // The image is sampled at layer_x, layer_y, not at the x and counter_y
                    // arguments.
                    image_color = calc_image_value(filter.preimage, layer_x, layer_y);
                    // A splatmap image writes its channels straight into up to four mapped splats
                    // in the output switch. Without includeAlpha the alpha is cleared, so a fourth
                    // mapped splat gets a zero channel from this image.
                    if (filter.preimage.splatmap)
                    {
                        splatmap_image = true;
                        if (!filter.preimage.includeAlpha)
                        {
                            image_color.a = 0f;
                        }
                    }
                    // The image sets the input only when output is enabled. Otherwise the input
                    // stays 0 and only image_color carries the image.
                    if (filter.preimage.output)
                    {
                        filter_input = filter.preimage.output_pos;
                    }
                    break;
                case condition_type_enum.RawHeightmap:
                    // output_pos is read only after calc_raw_value has run for layer_x, layer_y,
                    // so these two lines must stay in this order.
                    calc_raw_value(filter.raw, layer_x, layer_y);
                    filter_input = filter.raw.output_pos;
                    break;
                case condition_type_enum.Random:
                    // A new uniform value in 0..1 is drawn from Unity's global generator on every
                    // call, so evaluating the same point twice gives different results.
                    filter_input = Random.Range(0f, 1f);
                    break;
                case condition_type_enum.RandomRange:
                    // The draw happens only when the shared random_range lies strictly between
                    // range_start and range_end. With a range of 0.2..0.5, a random_range of 0.3
                    // draws a value, while 0.5 or 0.6 leaves the input at 0.
                    if (random_range > filter.range_start && random_range < filter.range_end)
                    {
                        filter_input = Random.Range(0f, 1f);
                    }
                    break;
                case condition_type_enum.Splatmap:
                    // Splatmap reads an existing splat weight. With splat_output set, it reads
                    // preterrain.splat_layer. Otherwise filter.splatmap picks one texture in
                    // splat_alpha, each texture holding four splats in RGBA. In both paths,
                    // weights below curve_position are cut to 0, so curve_position acts as a
                    // threshold.
                    if (splat_output)
                    {
                        filter_input = preterrain.splat_layer[filter.splat_index];
                        if (filter_input < filter.curve_position)
                        {
                            filter_input = 0f;
                        }
                    }
                    else if (filter.splatmap < preterrain.splat_alpha.Length)
                    {
                        color = preterrain.splat_alpha[filter.splatmap].GetPixel(map_x, map_y);
                        // The channel is the splat index relative to its texture. For example,
                        // splat_index 6 with splatmap 1 reads channel 6 - 4 = 2, the blue channel.
                        // The shared color field is overwritten here.
                        filter_input = color[filter.splat_index - filter.splatmap * 4];
                        if (filter_input < filter.curve_position)
                        {
                            filter_input = 0f;
                        }
                    }
                    else
                    {
                        // When the texture index is past the end of splat_alpha, the input is a
                        // full 1, so the filter passes instead of blocking.
                        filter_input = 1f;
                    }
                    break;
                case condition_type_enum.RayCast:
                    // Both ray modes add half a step to x so the ray starts in the middle of the
                    // sample cell. They use prelayer.counter_y as z, not the counter_y argument.
                    // layerHit turns the hit object's layer number into a single-bit mask, so
                    // layer 3 gives 8, and that mask is tested against layerMask.
                    if (filter.raycast_mode == raycast_mode_enum.Span)
                    {
                        // Span casts a sphere of radius half a step times ray_radius. It starts
                        // cast_height above the terrain surface at this point, found by scaling
                        // height by the terrain's y size. A hit on a masked layer gives 0 and
                        // anything else gives 1, so covered cells read 0 and free cells read 1.
                        if (Physics.SphereCast(new Vector3(x + prelayer.prearea.step.x / 2f, height * preterrain.size.y + filter.cast_height, prelayer.counter_y), prelayer.prearea.step.x / 2f * filter.ray_radius, filter.ray_direction, out hit, filter.ray_length, filter.layerMask))
                        {
                            layerHit = (int)Mathf.Pow(2f, hit.transform.gameObject.layer);
                            if ((layerHit & filter.layerMask) != 0)
                            {
                                filter_input = 0f;
                            }
                            else
                            {
                                filter_input = 1f;
                            }
                        }
                        else
                        {
                            filter_input = 1f;
                        }
                    }
                    else if (filter.raycast_mode == raycast_mode_enum.Height)
                    {
                        // Height casts a plain ray from the absolute cast_height, not from the
                        // surface. A masked hit gives the hit height as a fraction of the
                        // terrain's y size; a hit at y 150 on a terrain 600 high gives 0.25.
                        // Otherwise filter_strength becomes 0, which removes this filter wherever
                        // an output is scaled by filter_strength.
                        if (Physics.Raycast(new Vector3(x + prelayer.prearea.step.x / 2f, filter.cast_height, prelayer.counter_y), filter.ray_direction, out hit, filter.ray_length, filter.layerMask))
                        {
                            layerHit = (int)Mathf.Pow(2f, hit.transform.gameObject.layer);
                            if ((layerHit & filter.layerMask) != 0)
                            {
                                filter_input = hit.point.y / preterrain.terrain.terrainData.size.y;
                            }
                            else
                            {
                                filter_strength = 0f;
                            }
                        }
                        else
                        {
                            filter_strength = 0f;
                        }
                    }
                    break;
            }
        }
        else if (filter.device == filter_devices_enum.Math)
        {
            switch (filter.type2)
            {
                case device2_type_enum.Sine:
                    // Sine depends on x alone. sin(x / 20) ranges from -1 to 1 and repeats every
                    // 40π, about 125.7 units of x. Any other type2 leaves the input at 0.
                    filter_input = Mathf.Sin(x * 1f / 20f);
                    break;
            }
        }

        // Precurves run in list order, and each stage sees the previous result, so reordering the
        // list changes the output. Curve replaces the value. Random and Perlin add an offset whose
        // size comes from their curve evaluated at the current value.
        for (int j = 0; j < filter.precurve_list.Count; j++)
        {
            switch (filter.precurve_list[j].type)
            {
                case curve_type_enum.Curve:
                    filter_input = filter.precurve_list[j].curve.Evaluate(filter_input);
                    break;
                case curve_type_enum.Random:
                    // The curve gives an amplitude a at this input. Without abs the offset is
                    // uniform in -a..a; with abs it only goes up, 0..a. For a = 0.1 and input 0.5,
                    // the result lies in 0.4..0.6, or in 0.5..0.6 with abs.
                    curve2_value = filter.precurve_list[j].curve.Evaluate(filter_input);
                    if (!filter.precurve_list[j].abs)
                    {
                        filter_input += Random.Range(0f - curve2_value, curve2_value);
                    }
                    else
                    {
                        filter_input += Random.Range(0f, curve2_value);
                    }
                    break;
                case curve_type_enum.Perlin:
                    Vector2 point = default;
                    // With rotation on, the noise is sampled at calc_rotation_pixel of (x,
                    // counter_y) with the negated rotation_value. Otherwise the raw coordinates
                    // are used.
                    if (filter.precurve_list[j].rotation)
                    {
                        point = calc_rotation_pixel(x, counter_y, 0f, 0f, 0f - filter.precurve_list[j].rotation_value);
                    }
                    else
                    {
                        point.x = x;
                        point.y = counter_y;
                    }
                    // The amplitude is read from the curve before any noise is added. The noise
                    // term is then scaled by that amplitude and by the entry's strength.
                    amplitude = filter.precurve_list[j].curve.Evaluate(filter_input);
                    curve2_value = perlin_noise(point.x, point.y, filter.precurve_list[j].offset.x, filter.precurve_list[j].offset.y, filter.precurve_list[j].frequency, filter.precurve_list[j].detail, filter.precurve_list[j].detail_strength) * amplitude * filter.precurve_list[j].strength;
                    // Without abs, 2 × term - amplitude centres the offset on zero. With amplitude
                    // 0.2 and strength 1, a noise value of 0.5 gives 0.2 - 0.2 = 0, and a noise
                    // value of 1 gives +0.2. With abs, the term is added as it is.
                    if (!filter.precurve_list[j].abs)
                    {
                        filter_input = filter_input + curve2_value * 2f - amplitude;
                    }
                    else
                    {
                        filter_input += curve2_value;
                    }
                    break;
            }
        }
        // Subfilters run only when the filter lists some. subfilter_value is seeded to 0 when
        // sub_strength_set is true and to 1 otherwise. Each index is then resolved into
        // current_subfilter and passed to calc_subfilter_value in list order. Without subfilters
        // the value is 1, which leaves every weight in the output formulas unchanged.
        if (filter.presubfilter.subfilter_index.Count > 0)
        {
            if (filter.sub_strength_set)
            {
                subfilter_value = 0f;
            }
            else
            {
                subfilter_value = 1f;
            }
            for (int k = 0; k < filter.presubfilter.subfilter_index.Count; k++)
            {
                current_subfilter = subfilter[filter.presubfilter.subfilter_index[k]];
                calc_subfilter_value(filter, current_subfilter, counter_y, x);
            }
            // The recorded value comes after the precurves but before the combine total is added,
            // and it is recorded only for filters that have subfilters. The column counts whole
            // steps from the area's left edge: xMin 0, step 2 and x 10 give column 5. last_value_y
            // keeps one value per column, while last_value_x[0] and last_pos_x hold only the
            // latest value and its column.
            if (filter.last_value_declared)
            {
                int column = (int)((x - prelayer.prearea.area.xMin) / prelayer.prearea.step.x);
                filter.last_value_y[column] = filter_input;
                filter.last_pos_x = column;
                filter.last_value_x[0] = filter_input;
            }
        }
        else
        {
            subfilter_value = 1f;
        }
        // A non-combined filter takes in the total gathered by the combine filters before it and
        // clears that total. A chain of combine filters therefore lands on the next non-combined
        // filter. The first combine filter of a chain records the value it starts from.
        if (!filter.combine)
        {
            filter_input += filter_combine;
            filter_combine = 0f;
            filter_combine_start = 0f;
        }
        else if (filter_combine_start == 0f)
        {
            // The value 0 means no start has been recorded. If filter_value is 0 when a chain
            // begins, the next combine filter records its own start instead.
            filter_combine_start = filter_value;
        }
        // For splat layers, the input is spread into splat_calc once per filter, before the
        // operator runs. Each entry maps filter_input through the shared splat_value curve and
        // then through its own curve. An Image filter with edge_blur skips this step and leaves
        // splat_calc as it was.
        if (current_layer.output == layer_output_enum.splat && (filter.type != condition_type_enum.Image || !filter.preimage.edge_blur))
        {
            count_value = 0;
            while (count_value < preterrain.splat.Length)
            {
                preterrain.splat_calc[count_value] = 0f;
                count_value++;
            }
            count_value = 0;
            while (count_value < current_layer.splat_output.splat.Count)
            {
                // A custom entry spreads its value over every splat in proportion to value[l] /
                // totalValue. With values 1 and 3 and a total of 4, splat 0 gets 25% and splat 1
                // gets 75%.
                if (current_layer.splat_output.splat_custom[count_value].custom)
                {
                    for (int l = 0; l < preterrain.splat.Length; l++)
                    {
                        preterrain.splat_calc[l] += current_layer.splat_output.curves[count_value].curve.Evaluate(current_layer.splat_output.splat_value.curve.Evaluate(filter_input)) * (current_layer.splat_output.splat_custom[count_value].value[l] / current_layer.splat_output.splat_custom[count_value].totalValue);
                    }
                }
                else
                {
                    // A plain entry adds its full curve value to the one splat it names, so two
                    // entries naming the same splat add together.
                    int splat_number = current_layer.splat_output.splat[count_value];
                    preterrain.splat_calc[splat_number] = preterrain.splat_calc[splat_number] + current_layer.splat_output.curves[count_value].curve.Evaluate(current_layer.splat_output.splat_value.curve.Evaluate(filter_input));
                }
                count_value++;
            }
        }
        if (current_layer.output == layer_output_enum.color)
        {
            // An RGB image filter uses its sampled colour directly. Otherwise the precolor_range
            // entry chosen by color_output_index maps the input through its range curve and then
            // through one curve per channel, and alpha is 0. Only the first three channels reach
            // preterrain.color below.
            if (filter.type == condition_type_enum.Image && filter.preimage.rgb)
            {
                output_color = image_color;
            }
            else
            {
                output_color[0] = current_layer.color_output.precolor_range[filter.color_output_index].curve_red.Evaluate(current_layer.color_output.precolor_range[filter.color_output_index].color_range_value.curve.Evaluate(filter_input));
                output_color[1] = current_layer.color_output.precolor_range[filter.color_output_index].curve_green.Evaluate(current_layer.color_output.precolor_range[filter.color_output_index].color_range_value.curve.Evaluate(filter_input));
                output_color[2] = current_layer.color_output.precolor_range[filter.color_output_index].curve_blue.Evaluate(current_layer.color_output.precolor_range[filter.color_output_index].color_range_value.curve.Evaluate(filter_input));
                output_color[3] = 0f;
            }
            // Advanced export first tints the colour by export_color, multiplying channel by
            // channel. It then remaps the channels either with one curve each or with a single
            // curve shared by all three.
            if (export_color_advanced)
            {
                output_color = output_color * export_color;
                if (export_color_curve_advanced)
                {
                    output_color[0] = export_color_curve_red.Evaluate(output_color[0]);
                    output_color[1] = export_color_curve_green.Evaluate(output_color[1]);
                    output_color[2] = export_color_curve_blue.Evaluate(output_color[2]);
                }
                else
                {
                    output_color[0] = export_color_curve.Evaluate(output_color[0]);
                    output_color[1] = export_color_curve.Evaluate(output_color[1]);
                    output_color[2] = export_color_curve.Evaluate(output_color[2]);
                }
            }
        }
        else if (current_layer.output == layer_output_enum.grass)
        {
            // grass_calc gets one value per grass entry, built from the shared grass_value curve
            // and then the entry's own curve. This loop runs over grass_calc, while the writes
            // below run over grass, so grass, grass_calc and curves need matching lengths.
            count_value = 0;
            while (count_value < current_layer.grass_output.grass_calc.Count)
            {
                current_layer.grass_output.grass_calc[count_value] = current_layer.grass_output.curves[count_value].curve.Evaluate(current_layer.grass_output.grass_value.curve.Evaluate(filter_input));
                count_value++;
            }
        }
        // For height layers, most operators change filter_value by filter_input × filter_strength
        // × subfilter_value. For other layers they use the raw input, and the weighting goes into
        // the colour, splat and grass writes, which also multiply by current_layer.strength. A
        // combine filter stops after the filter_value update and writes no terrain arrays.
        switch (filter.output)
        {
            case condition_output_enum.add:
                if (current_layer.output == layer_output_enum.height)
                {
                    filter_value += filter_input * filter_strength * subfilter_value;
                }
                else
                {
                    filter_value += filter_input;
                }
                if (filter.combine)
                {
                    // The chain's total movement since its start is stored for the next
                    // non-combined filter. For a chain starting at 0.3 that adds 0.2 and then 0.1,
                    // filter_combine ends at 0.3.
                    filter_combine = filter_value - filter_combine_start;
                    break;
                }
                // Colour and splat writes share one weight: layer strength × filter strength ×
                // subfilter value. With weight 0.5, a splat_calc of 0.8 adds 0.4 to that splat.
                // Only RGB are touched, so the colour's alpha is left alone.
                if (current_layer.output == layer_output_enum.color)
                {
                    count_value = 0;
                    while (count_value < 3)
                    {
                        preterrain.color[count_value] = preterrain.color[count_value] + output_color[count_value] * (current_layer.strength * filter_strength * subfilter_value);
                        count_value++;
                    }
                }
                if (current_layer.output == layer_output_enum.splat)
                {
                    // A splatmap image bypasses splat_calc. Channel c of image_color goes to the
                    // splat index in splat_output.splat[c]. At most four channels are used and
                    // never more than the terrain has splats, so with three splats only RGB are
                    // written.
                    if (!splatmap_image)
                    {
                        count_value = 0;
                        while (count_value < preterrain.splat.Length)
                        {
                            preterrain.splat[count_value] = preterrain.splat[count_value] + preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value);
                            count_value++;
                        }
                        break;
                    }
                    count_value = 0;
                    while (count_value < 4)
                    {
                        if (count_value > preterrain.splat.Length - 1)
                        {
                            break;
                        }
                        int splat_number = current_layer.splat_output.splat[count_value];
                        preterrain.splat[splat_number] = preterrain.splat[splat_number] + image_color[count_value] * (current_layer.strength * filter_strength * subfilter_value);
                        count_value++;
                    }
                    break;
                }
                if (current_layer.output == layer_output_enum.grass)
                {
                    count_value = 0;
                    while (count_value < current_layer.grass_output.grass.Count)
                    {
                        // Grass is weighted by layer strength and subfilter value only.
                        // filter_strength does not scale grass, so a RayCast Height miss does not
                        // suppress it.
                        preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] + current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value);
                        count_value++;
                    }
                }
                break;
            case condition_output_enum.subtract:
                // subtract mirrors add with the sign reversed, along the same height, colour,
                // splat, image-channel and grass paths.
                if (current_layer.output == layer_output_enum.height)
                {
                    filter_value -= filter_input * filter_strength * subfilter_value;
                }
                else
                {
                    filter_value -= filter_input;
                }
                if (filter.combine)
                {
                    filter_combine = filter_value - filter_combine_start;
                    break;
                }
                if (current_layer.output == layer_output_enum.color)
                {
                    count_value = 0;
                    while (count_value < 3)
                    {
                        preterrain.color[count_value] = preterrain.color[count_value] - output_color[count_value] * (current_layer.strength * filter_strength * subfilter_value);
                        count_value++;
                    }
                }
                if (current_layer.output == layer_output_enum.splat)
                {
                    if (!splatmap_image)
                    {
                        count_value = 0;
                        while (count_value < preterrain.splat.Length)
                        {
                            preterrain.splat[count_value] = preterrain.splat[count_value] - preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value);
                            count_value++;
                        }
                        break;
                    }
                    count_value = 0;
                    while (count_value < 4)
                    {
                        if (count_value > preterrain.splat.Length - 1)
                        {
                            break;
                        }
                        int splat_number = current_layer.splat_output.splat[count_value];
                        preterrain.splat[splat_number] = preterrain.splat[splat_number] - image_color[count_value] * (current_layer.strength * filter_strength * subfilter_value);
                        count_value++;
                    }
                    break;
                }
                if (current_layer.output == layer_output_enum.grass)
                {
                    count_value = 0;
                    while (count_value < current_layer.grass_output.grass.Count)
                    {
                        preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] - current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value);
                        count_value++;
                    }
                }
                break;
            case condition_output_enum.change:
                if (current_layer.output == layer_output_enum.height)
                {
                    // change blends toward the filter instead of accumulating. In Advanced mode on
                    // a height layer, filter_value is blended with t = subfilter_value ×
                    // filter_strength. For example, 0.4 blended toward 1 with t 0.25 gives 0.4 ×
                    // 0.75 + 0.25 = 0.55.
                    if (filter.change_mode == change_mode_enum.Advanced)
                    {
                        filter_value = filter_value * (1f - subfilter_value * filter_strength) + filter_input * (subfilter_value * filter_strength);
                    }
                    else
                    {
                        // A combine filter in simple mode stops here before touching the
                        // heightmap.
                        if (filter.combine)
                        {
                            filter_combine = filter_value - filter_combine_start;
                            break;
                        }
                        // Simple mode writes the blend straight into the heightmap sample. The
                        // stored height plus the offset in filter_value is blended toward
                        // filter_input, and filter_value itself stays as it was.
                        heights[heightmap_y, heightmap_x] = (heights[heightmap_y, heightmap_x] + filter_value) * (1f - subfilter_value * filter_strength) + filter_input * (subfilter_value * filter_strength);
                    }
                }
                else
                {
                    // Non-height layers blend filter_value by subfilter_value alone;
                    // filter_strength is applied later in the colour and splat writes.
                    filter_value = filter_value * (1f - subfilter_value) + filter_input * subfilter_value;
                }
                if (filter.combine)
                {
                    filter_combine = filter_value - filter_combine_start;
                    break;
                } if (current_layer.output == layer_output_enum.color)
                {
                    // A Current filter fades the existing colour. Each channel loses the share (1
                    // - subfilter_value) × layer strength × filter strength, so nothing changes
                    // where subfilter_value is 1. Advanced mode fades preterrain.color, and simple
                    // mode fades color_layer.
                    if (filter.type == condition_type_enum.Current)
                    {
                        if (filter.change_mode == change_mode_enum.Advanced)
                        {
                            count_value = 0;
                            while (count_value < 3)
                            {
                                preterrain.color[count_value] = preterrain.color[count_value] - preterrain.color[count_value] * (1f - subfilter_value) * current_layer.strength * filter_strength;
                                count_value++;
                            }
                        }
                        else
                        {
                            count_value = 0;
                            while (count_value < 3)
                            {
                                preterrain.color_layer[count_value] = preterrain.color_layer[count_value] - preterrain.color_layer[count_value] * (1f - subfilter_value) * current_layer.strength * filter_strength;
                                count_value++;
                            }
                        }
                    }
                    else
                    {
                        count_value = 0;
                        while (count_value < 3)
                        {
                            // Other filters blend color_layer, not preterrain.color, toward
                            // output_color with t = subfilter × filter strength × layer strength.
                            // With t 0.5, a channel of 0.2 moving toward 0.8 becomes 0.5.
                            preterrain.color_layer[count_value] = preterrain.color_layer[count_value] * (1f - subfilter_value * filter_strength * current_layer.strength) + output_color[count_value] * subfilter_value * filter_strength * current_layer.strength;
                            count_value++;
                        }
                    }
                }
                // Only splat layers go further, so the change operator writes nothing for grass.
                if (current_layer.output != layer_output_enum.splat)
                {
                    break;
                }
                // A Current filter fades splat weights the same way it fades colour: Advanced mode
                // scales preterrain.splat and simple mode scales splat_layer.
                if (filter.type == condition_type_enum.Current)
                {
                    if (filter.change_mode == change_mode_enum.Advanced)
                    {
                        count_value = 0;
                        while (count_value < preterrain.splat.Length)
                        {
                            preterrain.splat[count_value] = preterrain.splat[count_value] - preterrain.splat[count_value] * (1f - subfilter_value) * current_layer.strength * filter_strength;
                            count_value++;
                        }
                    }
                    else
                    {
                        count_value = 0;
                        while (count_value < preterrain.splat.Length)
                        {
                            preterrain.splat_layer[count_value] = preterrain.splat_layer[count_value] - preterrain.splat_layer[count_value] * (1f - subfilter_value) * current_layer.strength * filter_strength;
                            count_value++;
                        }
                    }
                    break;
                }
                // Advanced mode blends each splat toward splat_calc, or each mapped splat toward
                // its image channel, with t = filter strength × layer strength × subfilter value.
                if (filter.change_mode == change_mode_enum.Advanced)
                {
                    if (!splatmap_image)
                    {
                        count_value = 0;
                        while (count_value < preterrain.splat.Length)
                        {
                            preterrain.splat[count_value] = preterrain.splat[count_value] * (1f - filter_strength * current_layer.strength * subfilter_value) + preterrain.splat_calc[count_value] * subfilter_value * filter_strength * current_layer.strength;
                            count_value++;
                        }
                    }
                    else
                    {
                        count_value = 0;
                        while (count_value < 4)
                        {
                            if (count_value > preterrain.splat.Length - 1)
                            {
                                break;
                            }
                            preterrain.splat[current_layer.splat_output.splat[count_value]] = preterrain.splat[current_layer.splat_output.splat[count_value]] * (1f - filter_strength * current_layer.strength * subfilter_value) + image_color[count_value] * (current_layer.strength * filter_strength * subfilter_value);
                            count_value++;
                        }
                    }
                    break;
                }
                // Simple mode splits the blend across two arrays. splat_layer is scaled down by (1
                // - t), and preterrain.splat has the t-weighted new values added. With t 0.5, a
                // splat_layer of 0.6 becomes 0.3 and a splat_calc of 0.8 adds 0.4 to the splat.
                count_value = 0;
                while (count_value < preterrain.splat.Length)
                {
                    preterrain.splat_layer[count_value] = preterrain.splat_layer[count_value] * (1f - filter_strength * current_layer.strength * subfilter_value);
                    count_value++;
                }
                if (!splatmap_image)
                {
                    count_value = 0;
                    while (count_value < preterrain.splat.Length)
                    {
                        preterrain.splat[count_value] = preterrain.splat[count_value] + preterrain.splat_calc[count_value] * subfilter_value * filter_strength * current_layer.strength;
                        count_value++;
                    }
                }
                else
                {
                    count_value = 0;
                    while (count_value < 4)
                    {
                        if (count_value > preterrain.splat.Length - 1)
                        {
                            break;
                        }
                        int splat_number = current_layer.splat_output.splat[count_value];
                        preterrain.splat[splat_number] = preterrain.splat[splat_number] + image_color[count_value] * (current_layer.strength * filter_strength * subfilter_value);
                        count_value++;
                    }
                }
                break;
            case condition_output_enum.multiply:
                if (current_layer.output == layer_output_enum.height)
                {
                    // For height layers the factor includes filter_strength and subfilter_value,
                    // so a zero strength or zero subfilter value sets filter_value to 0.
                    filter_value *= filter_input * filter_strength * subfilter_value;
                }
                else
                {
                    filter_value *= filter_input;
                }
                if (filter.combine)
                {
                    filter_combine = filter_value - filter_combine_start;
                    break;
                }
                // Colour, splat and grass values are multiplied by the weighted output, so any
                // weight below 1 also scales the result down. For example, splat 0.6 × splat_calc
                // 1 × weight 0.5 gives 0.3.
                if (current_layer.output == layer_output_enum.color)
                {
                    count_value = 0;
                    while (count_value < 3)
                    {
                        preterrain.color[count_value] = preterrain.color[count_value] * (output_color[count_value] * (current_layer.strength * filter_strength * subfilter_value));
                        count_value++;
                    }
                }
                if (current_layer.output == layer_output_enum.splat)
                {
                    if (!splatmap_image)
                    {
                        count_value = 0;
                        while (count_value < preterrain.splat.Length)
                        {
                            preterrain.splat[count_value] = preterrain.splat[count_value] * (preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value));
                            count_value++;
                        }
                        break;
                    }
                    count_value = 0;
                    while (count_value < 4)
                    {
                        if (count_value > preterrain.splat.Length - 1)
                        {
                            break;
                        }
                        int splat_number = current_layer.splat_output.splat[count_value];
                        preterrain.splat[splat_number] = preterrain.splat[splat_number] * (image_color[count_value] * (current_layer.strength * filter_strength * subfilter_value));
                        count_value++;
                    }
                    break;
                }
                if (current_layer.output == layer_output_enum.grass)
                {
                    count_value = 0;
                    while (count_value < current_layer.grass_output.grass.Count)
                    {
                        preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] * (current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value));
                        count_value++;
                    }
                }
                break;
            case condition_output_enum.divide:
                if (current_layer.output == layer_output_enum.height)
                {
                    // Any divisor that is exactly 0 is skipped and its value left unchanged. Each
                    // colour channel, splat and grass entry is checked on its own.
                    if (filter_input * filter_strength * subfilter_value != 0f)
                    {
                        filter_value /= filter_input * filter_strength * subfilter_value;
                    }
                }
                else if (filter_input != 0f)
                {
                    filter_value /= filter_input;
                }
                if (filter.combine)
                {
                    filter_combine = filter_value - filter_combine_start;
                    break;
                }
                if (current_layer.output == layer_output_enum.color)
                {
                    count_value = 0;
                    while (count_value < 3)
                    {
                        if (output_color[count_value] * (current_layer.strength * filter_strength * subfilter_value) != 0f)
                        {
                            preterrain.color[count_value] = preterrain.color[count_value] / (output_color[count_value] * (current_layer.strength * filter_strength * subfilter_value));
                        }
                        count_value++;
                    }
                }
                if (current_layer.output == layer_output_enum.splat)
                {
                    if (!splatmap_image)
                    {
                        count_value = 0;
                        while (count_value < preterrain.splat.Length)
                        {
                            if (preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value) != 0f)
                            {
                                preterrain.splat[count_value] = preterrain.splat[count_value] / (preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value));
                            }
                            count_value++;
                        }
                        break;
                    }
                    count_value = 0;
                    while (count_value < 4)
                    {
                        if (count_value > preterrain.splat.Length - 1)
                        {
                            break;
                        }
                        if (image_color[count_value] * (current_layer.strength * filter_strength * subfilter_value) != 0f)
                        {
                            int splat_number = current_layer.splat_output.splat[count_value];
                            preterrain.splat[splat_number] = preterrain.splat[splat_number] / (image_color[count_value] * (current_layer.strength * filter_strength * subfilter_value));
                        }
                        count_value++;
                    }
                    break;
                }
                if (current_layer.output == layer_output_enum.grass)
                {
                    count_value = 0;
                    while (count_value < current_layer.grass_output.grass.Count)
                    {
                        if (current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value) != 0f)
                        {
                            preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] / (current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value));
                        }
                        count_value++;
                    }
                }
                break;
            case condition_output_enum.average:
                if (current_layer.output == layer_output_enum.height)
                {
                    // Each filter's share is divided by the number of filters in the layer's
                    // prefilter list. On a height layer with full weights, four average filters
                    // with inputs 0.2, 0.4, 0.6 and 0.8 add 0.5 in total. The count includes every
                    // filter in the list, whatever its operator.
                    filter_value += filter_input * filter_strength * subfilter_value / (float)current_layer.prefilter.filter_index.Count;
                }
                else
                {
                    filter_value += filter_input / (float)current_layer.prefilter.filter_index.Count;
                }
                if (filter.combine)
                {
                    filter_combine = filter_value - filter_combine_start;
                    break;
                }
                if (current_layer.output == layer_output_enum.color)
                {
                    count_value = 0;
                    while (count_value < 3)
                    {
                        preterrain.color[count_value] = preterrain.color[count_value] + output_color[count_value] * (current_layer.strength * filter_strength * subfilter_value) / (float)current_layer.prefilter.filter_index.Count;
                        count_value++;
                    }
                }
                if (current_layer.output == layer_output_enum.splat)
                {
                    if (!splatmap_image)
                    {
                        count_value = 0;
                        while (count_value < preterrain.splat.Length)
                        {
                            preterrain.splat[count_value] = preterrain.splat[count_value] + preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value) / (float)current_layer.prefilter.filter_index.Count;
                            count_value++;
                        }
                        break;
                    }
                    count_value = 0;
                    while (count_value < 4)
                    {
                        if (count_value > preterrain.splat.Length - 1)
                        {
                            break;
                        }
                        int splat_number = current_layer.splat_output.splat[count_value];
                        preterrain.splat[splat_number] = preterrain.splat[splat_number] + image_color[count_value] * (current_layer.strength * filter_strength * subfilter_value) / (float)current_layer.prefilter.filter_index.Count;
                        count_value++;
                    }
                    break;
                }
                if (current_layer.output == layer_output_enum.grass)
                {
                    count_value = 0;
                    while (count_value < current_layer.grass_output.grass.Count)
                    {
                        preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] + current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value) / (float)current_layer.prefilter.filter_index.Count;
                        count_value++;
                    }
                }
                break;
            case condition_output_enum.difference:
                if (current_layer.output == layer_output_enum.height)
                {
                    // Each value is replaced by its absolute distance to the weighted output. For
                    // example, 0.3 against 0.5 gives 0.2, so the result is never negative.
                    filter_value = Mathf.Abs(filter_value - filter_input * filter_strength * subfilter_value);
                }
                else
                {
                    filter_value = Mathf.Abs(filter_value - filter_input);
                }
                if (filter.combine)
                {
                    filter_combine = filter_value - filter_combine_start;
                    break;
                }
                if (current_layer.output == layer_output_enum.color)
                {
                    count_value = 0;
                    while (count_value < 3)
                    {
                        preterrain.color[count_value] = Mathf.Abs(preterrain.color[count_value] - output_color[count_value] * (current_layer.strength * filter_strength * subfilter_value));
                        count_value++;
                    }
                }
                if (current_layer.output == layer_output_enum.splat)
                {
                    if (!splatmap_image)
                    {
                        count_value = 0;
                        while (count_value < preterrain.splat.Length)
                        {
                            preterrain.splat[count_value] = Mathf.Abs(preterrain.splat[count_value] - preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value));
                            count_value++;
                        }
                        break;
                    }
                    count_value = 0;
                    while (count_value < 4)
                    {
                        if (count_value > preterrain.splat.Length - 1)
                        {
                            break;
                        }
                        int splat_number = current_layer.splat_output.splat[count_value];
                        preterrain.splat[splat_number] = Mathf.Abs(preterrain.splat[splat_number] - image_color[count_value] * (current_layer.strength * filter_strength * subfilter_value));
                        count_value++;
                    }
                    break;
                }
                if (current_layer.output == layer_output_enum.grass)
                {
                    count_value = 0;
                    while (count_value < current_layer.grass_output.grass.Count)
                    {
                        preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = Mathf.Abs(preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] - current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value));
                        count_value++;
                    }
                }
                break;
            case condition_output_enum.max:
                // max acts only when the weighted input exceeds filter_value. Otherwise the filter
                // does nothing at all, including no combine update. When it acts, colour, splat
                // and grass values are overwritten rather than accumulated. filter_value changes
                // here only for height layers.
                if (!(filter_input * filter_strength * subfilter_value > filter_value))
                {
                    break;
                }
                if (current_layer.output == layer_output_enum.height)
                {
                    filter_value = filter_input * filter_strength * subfilter_value;
                }
                if (filter.combine)
                {
                    filter_combine = filter_value - filter_combine_start;
                    break;
                }
                if (current_layer.output == layer_output_enum.color)
                {
                    count_value = 0;
                    while (count_value < 3)
                    {
                        preterrain.color[count_value] = output_color[count_value] * (current_layer.strength * filter_strength * subfilter_value);
                        count_value++;
                    }
                }
                if (current_layer.output == layer_output_enum.splat)
                {
                    if (!splatmap_image)
                    {
                        count_value = 0;
                        while (count_value < preterrain.splat.Length)
                        {
                            preterrain.splat[count_value] = preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value);
                            count_value++;
                        }
                    }
                    else
                    {
                        count_value = 0;
                        while (count_value < 4)
                        {
                            if (count_value > preterrain.splat.Length - 1)
                            {
                                break;
                            }
                            preterrain.splat[current_layer.splat_output.splat[count_value]] = image_color[count_value] * (current_layer.strength * filter_strength * subfilter_value);
                            count_value++;
                        }
                    }
                }
                if (current_layer.output == layer_output_enum.grass)
                {
                    count_value = 0;
                    while (count_value < current_layer.grass_output.grass.Count)
                    {
                        preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value);
                        count_value++;
                    }
                }
                break;
            case condition_output_enum.min:
                // min acts only when the weighted input is below filter_value. It sets
                // filter_value for every layer type: the weighted input for height layers and the
                // raw input otherwise. Outputs are then overwritten with weighted values in the
                // same way as max.
                if (!(filter_input * filter_strength * subfilter_value < filter_value))
                {
                    break;
                }
                if (current_layer.output == layer_output_enum.height)
                {
                    filter_value = filter_input * filter_strength * subfilter_value;
                }
                else
                {
                    filter_value = filter_input;
                }
                if (filter.combine)
                {
                    filter_combine = filter_value - filter_combine_start;
                    break;
                }
                if (current_layer.output == layer_output_enum.color)
                {
                    count_value = 0;
                    while (count_value < 3)
                    {
                        preterrain.color[count_value] = output_color[count_value] * (current_layer.strength * filter_strength * subfilter_value);
                        count_value++;
                    }
                }
                if (current_layer.output == layer_output_enum.splat)
                {
                    if (!splatmap_image)
                    {
                        count_value = 0;
                        while (count_value < preterrain.splat.Length)
                        {
                            preterrain.splat[count_value] = preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value);
                            count_value++;
                        }
                    }
                    else
                    {
                        count_value = 0;
                        while (count_value < 4)
                        {
                            if (count_value > preterrain.splat.Length - 1)
                            {
                                break;
                            }
                            preterrain.splat[current_layer.splat_output.splat[count_value]] = image_color[count_value] * (current_layer.strength * filter_strength * subfilter_value);
                            count_value++;
                        }
                    }
                }
                if (current_layer.output == layer_output_enum.grass)
                {
                    count_value = 0;
                    while (count_value < current_layer.grass_output.grass.Count)
                    {
                        preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value);
                        count_value++;
                    }
                }
                break;
        }
    }
}
