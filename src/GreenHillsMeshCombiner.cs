/*
 * At start, merges the meshes under the child "raw" into one mesh per listed group, matching each
 * source to a group by material name. Each group then gets a MeshCollider built from its merged
 * mesh.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class GreenHillsMeshCombiner : MonoBehaviour
{
    public List<Transform> groups;
    void Start()
    {
        Transform raw = transform.Find("raw");

        MeshFilter[] meshFilters = raw.transform.GetComponentsInChildren<MeshFilter>();

        foreach (Transform group in groups)
        {
            int i = 0;

            List<CombineInstance> combine = new List<CombineInstance>();

            // Both sides of the comparison read renderer.material, which creates material
            // instances, so the names are compared in the same instance form.
            string matName = group.GetComponent<MeshRenderer>().material.name;

            // Combine the meshes that share this group's material
            while (i < meshFilters.Length)
            {
                if (matName == meshFilters[i].gameObject.GetComponent<MeshRenderer>().material.name)
                {
                    CombineInstance ci = new CombineInstance();
                    ci.mesh = meshFilters[i].sharedMesh;
                    // Bakes each source's world matrix into the merged vertices.
                    ci.transform = meshFilters[i].transform.localToWorldMatrix;
                    combine.Add(ci);
                    // Hides each merged source; sources whose material matches no group stay
                    // visible.
                    meshFilters[i].gameObject.SetActive(false);
                }
                i++;
            }

            // Create a new mesh on the mesh filter of this group
            group.GetComponent<MeshFilter>().mesh = new Mesh();
            group.GetComponent<MeshFilter>().mesh.CombineMeshes(combine.ToArray());
            group.gameObject.SetActive(true);

            // Resets the group to the identity transform so the vertices, already in world space,
            // are not transformed a second time.
            group.position = Vector3.zero;
            group.localScale = Vector3.one;
            group.rotation = Quaternion.identity;

            // Added after the mesh is built so the collider picks up the merged mesh.
            group.gameObject.AddComponent<MeshCollider>();
        }
    }
}
