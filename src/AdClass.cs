/// <summary>
/// One advertisement of LudoGameManager.AdArray: its picture and the link it opens.
/// </summary>
public class AdClass
{
    public string Image;
    public string URL;
}
