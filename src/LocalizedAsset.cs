/*
 * Swaps a component's texture or text for the current language. It runs once in Awake and again
 * whenever LocalizationManager changes language, since the manager calls LocalizeAsset on each
 * active instance. Textures are replaced by a same-named asset from the current language's
 * Resources folder, and labels take the string for m_LocalizedID.
 */
using UnityEngine;

public class LocalizedAsset : MonoBehaviour
{
    public Object m_LocalizeTarget;
    public string m_LocalizedID;

    public void Awake()
    {
        LocalizeAsset();
    }
    

    public void LocalizeAsset()
    {
        if (m_LocalizeTarget == null)
        {
            Debug.LogError("LocalizedAsset target is null On " + name);
            return;
        }

        // The ID is required for every target type, even though only labels use it.
        if (m_LocalizedID == string.Empty)
        {
            Debug.LogError("LocalizedID target is not valid On " + name);
            return;
        }

        // Types are compared exactly, so a subclass of a listed type falls through to the error
        // branch.
        if(m_LocalizeTarget.GetType() == typeof(GUITexture))
        {
            GUITexture guiTexture = (GUITexture)m_LocalizeTarget;
            if (guiTexture.texture != null)
            {
                // The loaded texture keeps the requested name, so a later switch looks up the same
                // name in the new language's folder.
                Texture newTexture=(Texture)LocalizationManager.Instance.GetAsset(guiTexture.texture.name);
                if (newTexture != null)                    
                    guiTexture.texture = newTexture;
            }
        }
        else if (m_LocalizeTarget.GetType() == typeof(Material))
        {
            Material mat = (Material)m_LocalizeTarget;
            if (mat.mainTexture != null)
            {
                Texture newTexture=(Texture)LocalizationManager.Instance.GetAsset(mat.mainTexture.name);
                if (newTexture != null)
                    mat.mainTexture = newTexture;
            }
        }
        else if (m_LocalizeTarget.GetType() == typeof(MeshRenderer))
        {
            MeshRenderer mr = (MeshRenderer)m_LocalizeTarget;
            // Reading material gives this renderer its own material copy, unlike the Material
            // branch, which edits the shared asset.
            if (mr.material.mainTexture != null)
            {
                Texture newTexture = (Texture)LocalizationManager.Instance.GetAsset(mr.material.mainTexture.name);
                if (newTexture != null)
                    mr.material.mainTexture = newTexture;
            }
        }
        else if (m_LocalizeTarget.GetType() == typeof(UILabel))
        {
            UILabel label = (UILabel)m_LocalizeTarget;
            label.text = LocalizationManager.Instance.GetString(m_LocalizedID);
        }        
        else
        {
            Debug.LogError("Could not localize this object type: " + m_LocalizeTarget.GetType() + " for this object : " + name);
        }
    }

    

}
