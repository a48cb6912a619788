// The centre of a map region in latitude and longitude.
[System.Serializable] public class latlong_class
{
}
