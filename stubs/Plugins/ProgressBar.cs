// Stand-in for the ProgressBar UI package (ProgressBar.ProgressBarBehaviour), an outside package
// that no registry serves. Nothing is drawn: the bar keeps the value (0 to 100) it is given.
using UnityEngine;

namespace ProgressBar
{
    public class ProgressBarBehaviour : MonoBehaviour
    {
        public float Value;
    }
}
