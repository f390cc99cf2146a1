// Stand-in for SALSA lip sync (CrazyMinnow.SALSA): the component that moves a face to its audio source.
using UnityEngine;

namespace CrazyMinnow.SALSA
{
    public class Salsa3D : MonoBehaviour
    {
        public AudioSource audioSrc;
        /// <summary>Stops the lip sync and its audio.</summary>
        public void Stop() { if (audioSrc) audioSrc.Stop(); }
    }
}
