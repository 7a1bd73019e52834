/*
 * Stores the API version and its numeric version code as a project asset, created through the
 * Scriptables menu, with editable defaults.
 */
using UnityEngine;

[CreateAssetMenu(menuName="Scriptables/API Version Data")]
public class ApiVersionData : ScriptableObject
{
    [Tooltip("API Version ex: 3.0.70")]
    public string Version = "3.0.70";
    [Tooltip("API Version code ex: 30070.\nBE CAREFUL: VERSION_CODE must always be 30 000, 30 001, etc. If you put 300 001 or more, server segmentation will not work.")]
    public string VersionCode = "30070";
}
