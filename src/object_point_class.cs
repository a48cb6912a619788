// One point of the object range list.
[System.Serializable] public class object_point_class
{
}
