// Stand-in for Photon PUN classic: marks a method that PhotonView.RPC may call.
[System.AttributeUsage(System.AttributeTargets.Method)]
public class PunRPC : System.Attribute
{
}
