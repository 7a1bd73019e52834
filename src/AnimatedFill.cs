/*
 * Copies the serialized fillAmount, kept between 0 and 1 in the inspector, onto the sibling
 * UITexture every frame, in edit mode too.
 */
using UnityEngine;
[RequireComponent(typeof(UIWidget)), ExecuteInEditMode]
public class AnimatedFill : MonoBehaviour
{
    [Range(0f, 1f)]
    public float fillAmount;
    private UITexture mWidget;

    private void Awake()
    {
        this.mWidget = base.GetComponent<UITexture>();
    }

    private void Update()
    {
        this.mWidget.fillAmount = this.fillAmount;
    }
}
