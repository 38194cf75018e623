/*
 * Opens the serialized link with Application.OpenURL when OpenLink is called.
 */
using UnityEngine;

public class PrivateTermsButton : MonoBehaviour
{
    [SerializeField]
    string link;
    public void OpenLink()
    {
        Application.OpenURL(link);
    }
}
