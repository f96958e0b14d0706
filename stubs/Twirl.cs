// Stand-in for Unity's Standard Assets Twirl image effect: it renders nothing, it keeps its angle.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Twirl : MonoBehaviour
    {
        public float angle;
    }
}
