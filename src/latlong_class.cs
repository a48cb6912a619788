// The centre of a map region in latitude and longitude; nothing reads its values yet.
[System.Serializable] public class latlong_class
{
}
