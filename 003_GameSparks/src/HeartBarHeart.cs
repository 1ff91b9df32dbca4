/*
 * A single heart icon; its write-only State property records the state and swaps m_FillImage to
 * the matching full, half or empty sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeartBarHeart : MonoBehaviour
{
	public enum HeartState
	{
		Full,
		HalfFull,
		Empty
	}

	public Sprite m_FullHeart;
	public Sprite m_HalfHeart;
	public Sprite m_EmptyHeart;
	public Image m_FillImage;

	public HeartState m_State;

	public HeartState State
	{
		set
		{
			m_State = value;
			switch(m_State)
			{
				case HeartState.Full:
					m_FillImage.sprite = m_FullHeart;
					break;
				case HeartState.HalfFull:
					m_FillImage.sprite = m_HalfHeart;
					break;
				case HeartState.Empty:
					m_FillImage.sprite = m_EmptyHeart;
					break;
			}
		}
	}
}
