// How an image is chosen from a filter image list: the one selected, or a random one each generation.
public enum list_condition_enum
{
	Selected,
	Random
}
