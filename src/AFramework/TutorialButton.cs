using UnityEngine;

namespace AFramework
{
    /// <summary>
    /// Marks an object a tutorial step can point at; the step names it by its object name.
    /// </summary>
    public class TutorialButton : MonoBehaviour
    {
    }
}
