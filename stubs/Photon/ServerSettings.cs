// Stand-in for Photon PUN classic: the connection settings.
public class ServerSettings
{
    public string AppID;
}
