/*
 * The info pop-up: SetText fills its two Text fields, which the prefab sets, with a title and a
 * message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace KWCore.UI
{
    public class PopUpInfo : PopUpBase
    {
        [SerializeField] private Text m_title = null;
        [SerializeField] private Text m_message = null;

        public void SetText(string title, string message)
        {
            m_title.text = title;
            m_message.text = message;
        }
    }
}
