using System.Collections.Generic;

// The layer groups of a layer stack. Each group holds the positions of its layers in the stack's
// flat layer list; the groups follow each other, so the first group holds the first layers.
[System.Serializable] public class predescription_class
{
	public List<description_class> description = new List<description_class>();
	public string[] description_enum = new string[0];

	public predescription_class()
	{
		description.Add(new description_class());
		set_description_enum();
	}

	// --------------------------------------------------------
	/// <summary>
	/// A layer was inserted at layer_number of the flat list: every stored position from there on
	/// moves up by one, and the group gets the new position at layer_index.
	/// </summary>
	public virtual void add_layer_index(int layer_number, int layer_index, int description_number)
	{
		for (int i = 0; i < description.Count; i++) {
			for (int j = 0; j < description[i].layer_index.Count; j++) {
				if (description[i].layer_index[j] >= layer_number) description[i].layer_index[j]++;
			}
		}
		description[description_number].layer_index.Insert(layer_index, layer_number);
	}

	/// <summary>
	/// The layer at layer_number of the flat list was erased: the group drops its entry at
	/// layer_index and every stored position after it moves down by one.
	/// </summary>
	public virtual void erase_layer_index(int layer_number, int layer_index, int description_number)
	{
		description[description_number].layer_index.RemoveAt(layer_index);
		for (int i = 0; i < description.Count; i++) {
			for (int j = 0; j < description[i].layer_index.Count; j++) {
				if (description[i].layer_index[j] > layer_number) description[i].layer_index[j]--;
			}
		}
	}

	public virtual void erase_description(int description_number)
	{
		description.RemoveAt(description_number);
		set_description_enum();
	}

	/// <summary>The group names, in order, for the group popup.</summary>
	public virtual void set_description_enum()
	{
		description_enum = new string[description.Count];
		for (int i = 0; i < description.Count; i++) {
			description_enum[i] = description[i].text;
		}
	}
}
