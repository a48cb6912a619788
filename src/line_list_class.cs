// One point of a line list.
[System.Serializable] public class line_list_class
{
}
