/// <summary>
/// Pairs a name with an array of image URL strings.
/// </summary>
public class MyImageJson
{
    public string name;
    public string[] imageurl;

}
