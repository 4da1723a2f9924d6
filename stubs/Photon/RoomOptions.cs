// Stand-in for Photon PUN classic: options for a new room.
public class RoomOptions
{
    public byte MaxPlayers;
    public bool PublishUserId;
}
