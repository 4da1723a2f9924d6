// Stand-in for Photon PUN classic: a player; only this client's own player exists.
public class PhotonPlayer
{
    public readonly bool IsLocal;
    public int ID { get; internal set; } = -1;
    public string NickName { get; set; }
    public string UserId { get; internal set; }

    public PhotonPlayer(bool isLocal)
    {
        IsLocal = isLocal;
    }
}
