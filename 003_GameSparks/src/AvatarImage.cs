/*
 * Shows an avatar sprite, looked up through the global config, for either the local user or an
 * assigned id. For a local-user image, the id comes from the local user, and the image refreshes
 * on that user's details-changed event while enabled. Otherwise the id is set through AvatarId,
 * which redraws at once.
 */
using UnityEngine;
using UnityEngine.UI;


public class AvatarImage : MonoBehaviour 
{
    public bool m_IsLocalPlayerAvatarImage;
    public bool SmallAvatar;

    public int AvatarId
    {
        // Local-user images read the id live from the user, so the stored m_AvatarId is never used
        // for them.
        get  { if(m_IsLocalPlayerAvatarImage)
        	   {
        	   		BrickWarsUser localUser = BrickWarsUser.GetLocalUser();
        	   		return localUser.AvatarId; 
        		} else
				{
					return m_AvatarId;
				}
            }

        set { if(m_IsLocalPlayerAvatarImage)
        	  {
        	  	Debug.LogWarning("Trying to set AvatarId on an AvatarImage that should only show local user avatar");
        	  } else
        	  {
                    // always inform after setting the value
                    m_AvatarId = value;

                    if(m_AvatarId == 0)
                        m_AvatarId = 7000;  // use default if 0

                    UpdateImage(m_AvatarId);
        		}
            }
    }

    //---------------------------------------------------------------------------
    void OnEnable()
    {
        BrickWarsUser localUser = BrickWarsUser.GetLocalUser();
        localUser.OnDetailsChanged += OnUserDetailsChanged;

        UpdateImage(this.AvatarId);
    }

    //---------------------------------------------------------------------------
    void OnDisable()
    {
        BrickWarsUser localUser = BrickWarsUser.GetLocalUser();
        localUser.OnDetailsChanged -= OnUserDetailsChanged;
    }

    //---------------------------------------------------------------------------
    void OnUserDetailsChanged(BrickWarsUser user)
    {
        if(m_IsLocalPlayerAvatarImage)
        {
            UpdateImage(AvatarId);
        }
    }

    //---------------------------------------------------------------------------
    void UpdateImage(int avatarId)
    {
        if(avatarId == 0)
            avatarId = 7000;    // use default if 0
            
        // SmallAvatar picks between the small and full sprite of the same avatar entry. The setter
        // and this lookup apply the same fallback for id 0.
        AvatarAssetLinks.Avatar avatar = GlobalConfig.Instance.GetAvatarAssets(avatarId);
        m_Image.sprite = SmallAvatar 
               ? avatar.m_smallImage
               : avatar.m_Image;
    }

    private int m_AvatarId = 7000; 
    public Image m_Image;
}
