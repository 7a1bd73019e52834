// Stand-in for Unity's Post-processing Stack v1 (UnityEngine.PostProcessing): the behaviour keeps its profile; nothing is drawn.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject { }
    public class PostProcessingBehaviour : MonoBehaviour { public PostProcessingProfile profile; }
}
