/*
 * Holds an editor-created asset that pairs each integer avatar id with a full-size and a small
 * sprite.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AvatarAssetLinks", menuName = "GameSystems/Avatar Asset Links", order = 0)]
public class AvatarAssetLinks : ScriptableObject
{
    [System.Serializable]
    public class Avatar
    {
        public int m_Id;

        public Sprite m_Image;
        public Sprite m_smallImage;
    }

    public Avatar[] m_Avatars;
}
