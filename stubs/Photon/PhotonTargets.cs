// Stand-in for Photon PUN classic: who receives an RPC.
public enum PhotonTargets
{
    All,
    Others,
    AllViaServer,
    AllBufferedViaServer
}
