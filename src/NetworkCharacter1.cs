/*
 * Synchronises position and rotation over Photon: the owning client writes its transform in
 * OnPhotonSerializeView, and other clients store the received values and ease toward them each
 * frame.
 */
using UnityEngine;

public class NetworkCharacter1 : Photon.MonoBehaviour
{
    private Vector3 correctPlayerPos;
    private Quaternion correctPlayerRot;
    

    // Use this for initialization
    void Start()
    {
        Debug.Log("is mine: " + photonView.isMine);
    }

    // Update is called once per frame
    void Update()
    {
        if (!photonView.isMine)
        {
            // With t = deltaTime × 5, a 0.04 s frame covers a fifth of the remaining gap, which
            // smooths motion between network updates.
            transform.position = Vector3.Lerp(transform.position, correctPlayerPos, Time.deltaTime * 5);
            transform.rotation = Quaternion.Lerp(transform.rotation, correctPlayerRot, Time.deltaTime * 5);
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        } else
        {
            // Reads must follow the write order: position first, then rotation.
            correctPlayerPos = (Vector3)stream.ReceiveNext();
            correctPlayerRot = (Quaternion)stream.ReceiveNext();
        }
    }
}
