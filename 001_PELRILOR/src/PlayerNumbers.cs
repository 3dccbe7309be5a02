/*
 * Writes a one- or two-digit shirt number, with start positions and border widths, into each child
 * skinned-mesh material that has _Number1 and _Number2 properties. It runs once in Start, so later
 * changes to the fields take effect only when UpdateMaterialProperties is called again.
 */
using UnityEngine;

public class PlayerNumbers : MonoBehaviour
{
    public GameObject MeshRoot;
    public int PlayerNumber = 12;
    public bool LeadingZero = false;
    public float Number1StartPosition = -0.03f;
    public float Number2StartPosition = 0.36f;
    public float NumberSingleStartPosition = 0.081f;
    public float Number1TextureOffset = 0.14f;
    public float Number2TextureOffset = 0.16f;

    [Range(0.0f, 1.0f)]
    public float BorderBetween = 0.03f;
    [Range(0.0f, 1.0f)]
    public float BorderVertical = 0.03f;
    [Range(0.0f, 1.0f)]
    public float BorderHorizontal = 0.03f;
    [Range(0.0f, 1.0f)]
    public float BorderHorizontalSingle = 0.2f;

    public void Start()
    {
        UpdateMaterialProperties();
    }

    public void UpdateMaterialProperties()
    {
        if(MeshRoot == null)
        {
            return;
        }

        SkinnedMeshRenderer[] renderers = MeshRoot.GetComponentsInChildren<SkinnedMeshRenderer>();

        for (int i = 0; i < renderers.Length; ++i)
        {
            SkinnedMeshRenderer renderer = renderers[i];

            if (renderer == null || 
                renderer.gameObject.name.Equals("ShadowModel"))
            {
                continue;
            }

            // Renderer.material gives each renderer its own instance, so the number does not
            // spread to other players sharing the material.
            Material material = renderer.material;

            if (material && material.HasProperty("_Number1") && material.HasProperty("_Number2"))
            {
                // Two-digit path: 12 sets _Number1 to 1 + 0.14 = 1.14 and _Number2 to 2 + 0.16 =
                // 2.16; with LeadingZero, 7 gives 0.14 and 7.16.
                if(PlayerNumber > 9 || LeadingZero)
                {
                    material.SetFloat("_Number1", ((PlayerNumber / 10) % 10) + Number1TextureOffset);
                    material.SetFloat("_Number2", ((PlayerNumber / 1) % 10) + Number2TextureOffset);

                    material.SetFloat("_Number1Start", Number1StartPosition);
                    material.SetFloat("_Number2Start", Number2StartPosition);

                    material.SetFloat("_NumberBorderWidth", BorderHorizontal);
                }
                else
                {
                    material.SetFloat("_Number1", 0.0f);

                    // The cast truncates the default 0.14 to 0, so 7 gives 7; zero and negative
                    // numbers give 0.
                    material.SetFloat("_Number2", (PlayerNumber > 0 ? PlayerNumber : 0) + (int)Number1TextureOffset);
                    // _Number1Start is set one unit past the single-digit start.
                    material.SetFloat("_Number1Start", NumberSingleStartPosition + 1);
                    material.SetFloat("_Number2Start", NumberSingleStartPosition);

                    material.SetFloat("_NumberBorderWidth", BorderHorizontalSingle);
                }

                material.SetFloat("_NumberSeparatorWidth", BorderBetween);
                material.SetFloat("_NumberBorderHeight", BorderVertical);
            }
        }
    }
}
