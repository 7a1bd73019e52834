/*
 * Picks the MeshRenderer's shared material from a list of entries by matching the current GPU
 * name. Entries are checked in order. A Specific entry wins and ends the search, while an Others
 * entry is applied and the search goes on.
 */
using UnityEngine;

public class DeviceMaterialChanger : MonoBehaviour
{
    public DeviceMaterial[] Devices;

    void Start()
    {
        ApplyDeviceSettings();
    }

    void ApplyDeviceSettings()
    {
        for (int i = 0; i < Devices.Length; i++)
        {
            DeviceMaterial device = Devices[i];
            if (device.deviceType == DeviceMaterial.DeviceType.Specific)
            {
                // With gpuName "X;Y", the device name must contain both "X" and "Y" for this entry
                // to apply.
                string[] allGpuNames = device.gpuName.Split(';');
                bool applySettings = true;

                for (int j = 0; j < allGpuNames.Length; j++)
                {
                    if (!SystemInfo.graphicsDeviceName.Contains(allGpuNames[j]))
                    {
                        applySettings = false;
                    }
                }

                if (applySettings)
                {
                    GetComponent<MeshRenderer>().sharedMaterial = device.material;
                    break;
                }
            }
            else
            {
                // The loop does not break here, so a later matching entry still replaces this
                // material.
                GetComponent<MeshRenderer>().sharedMaterial = device.material;
            }
        }
        
    }
}

/// <summary>
/// Serializable so the Devices array can be edited in the Inspector.
/// </summary>
[System.Serializable]
public class DeviceMaterial
{
    public enum DeviceType
    {
        Specific,
        Others
    }

    public DeviceType deviceType;
    public string gpuName;
    public Material material;
}
