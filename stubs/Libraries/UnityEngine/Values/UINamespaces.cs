// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.EventSystems): the game names these namespaces in `using` lines only and
// draws with NGUI, so each holds one plain type for the namespace to exist.
namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { public static EventSystem current { get; set; } }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { public Color color { get; set; } = Color.white; }
}
