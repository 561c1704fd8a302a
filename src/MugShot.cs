/*
 * Fills a boss portrait card for a zero-based world index. The image is set through a PhotoBooth
 * callback, and the name and a one-based level label are set directly.
 */
using KWCore;
using UnityEngine;
using UnityEngine.UI;

public class MugShot : MonoBehaviour
{

    // Public Serialized Editor Variables
    [SerializeField] private RawImage m_image = null;
    [SerializeField] private Text m_text = null;
    [SerializeField] private Text m_textLevel = null;

    public void TakePhoto(int world)
    {
        PhotoBooth.Instance.TakePhotoForWorld(world, delegate (RenderTexture texture)
        {
            // Skips the assignment if no image is assigned when the callback runs.
            if (m_image != null) 
            {
                m_image.texture = texture;
            }
        });

        m_text.text = BossNames.GetNameForWorld(world);
        // The label shows world + 1, so world 0 reads as level 1.
        m_textLevel.text = string.Format(Umbrella.Instance.Localisation.GetLocalisedString("Generic.Level"), world + 1);
    }
}
