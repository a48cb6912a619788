// Notes kept with the terrain list and the mesh list.
[System.Serializable] public class remarks_class
{
}
