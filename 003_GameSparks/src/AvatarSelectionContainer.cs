/*
 * Builds one select button per avatar id, from Identifiers.AvatarId_Begin up to but not including
 * AvatarId_End. It stops at the first id with no avatar assets, so ids after a gap get no button.
 */
using UnityEngine;
using UnityEngine.UI;


public class AvatarSelectionContainer : MonoBehaviour 
{
    //---------------------------------------------------------------------------
    void Awake()
    {
        for(int i = Identifiers.AvatarId_Begin; i < Identifiers.AvatarId_End; ++i)
        {
            AvatarAssetLinks.Avatar avatar = GlobalConfig.Instance.GetAvatarAssets(i);

            if(avatar == null)
                break;
            
            AvatarSelectButton selectItem = Instantiate(m_SelectButtonPrefab, m_ContainerRoot.transform);
            AvatarImage avatarImage = selectItem.GetComponent<AvatarImage>();
            // Setting the id redraws the new button's image immediately through the AvatarImage
            // setter.
            avatarImage.AvatarId = i;

        }
    }


    public GameObject m_ContainerRoot;
    public AvatarSelectButton m_SelectButtonPrefab;
}
