/*
 * On start, picks one of two post-processing profiles for the attached behaviour depending on
 * iPhoneXLayoutHandler.IsiPhoneX.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class CameraEffectChanger : MonoBehaviour
{
    public PostProcessingBehaviour PostProcessingBehaviour;

    public PostProcessingProfile iPhoneXProfile;

    public PostProcessingProfile StandardProfile;

    private void Start()
    {
        PostProcessingBehaviour.profile = (iPhoneXLayoutHandler.IsiPhoneX ? iPhoneXProfile : StandardProfile);
    }
}
