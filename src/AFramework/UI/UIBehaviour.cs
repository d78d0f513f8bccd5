using UnityEngine;

namespace AFramework.UI
{
    /// <summary>
    /// Base of the framework's UI parts.
    /// </summary>
    public class UIBehaviour : MonoBehaviour
    {
    }
}

// Namespaces the game imports but takes nothing from.
namespace AFramework.UI.ExtendScrollView
{
}

namespace AFramework.Atlas
{
}

namespace AFramework.DLC
{
}
