// Stand-in for Photon PUN classic: the room this client made; it is the room's only player.
public class Room
{
    public string Name { get; private set; }
    public byte MaxPlayers { get; private set; }
    public int PlayerCount { get; private set; }
    public bool IsOpen { get; set; }

    internal Room(string name, byte maxPlayers)
    {
        Name = name;
        MaxPlayers = maxPlayers;
        PlayerCount = 1;
        IsOpen = true;
    }
}
