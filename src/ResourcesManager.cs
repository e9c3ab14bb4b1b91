using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the meshes, materials and textures made for its GameObject and destroys them with it.
/// </summary>
public class ResourcesManager : MonoBehaviour
{
    List<Object> resources = new List<Object>();

    public void addResrouce(Object resource)
    {
        resources.Add(resource);
    }

    void OnDestroy()
    {
        foreach (Object resource in resources)
        {
            Destroy(resource);
        }
        resources.Clear();
    }
}
