// One entry of the generate area stack.
[System.Serializable] public class GenerateArea_Class
{
}
