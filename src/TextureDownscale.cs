// A texture shown smaller on small screens (the company logo), written from its callers, which only hold it.
using UnityEngine;

public class TextureDownscale : MonoBehaviour
{
}
