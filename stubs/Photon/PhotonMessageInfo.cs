// Stand-in for Photon PUN classic: details of a received message (only declared as a parameter here).
public struct PhotonMessageInfo
{
}
