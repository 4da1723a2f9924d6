// Stand-in for Photon PUN classic: values a view streams, in order; with no other client nothing is streamed.
using System.Collections.Generic;

public class PhotonStream
{
    readonly Queue<object> values = new Queue<object>();

    public bool isWriting { get; private set; }

    public PhotonStream(bool write)
    {
        isWriting = write;
    }

    public void SendNext(object obj)
    {
        values.Enqueue(obj);
    }

    public object ReceiveNext()
    {
        return values.Dequeue();
    }
}
