/*
 * Button handlers that each open a fixed external social-media page with Application.OpenURL; no
 * state is kept.
 */
using UnityEngine;

public class NewsListFooterComponent : MonoBehaviour
{

    public void UI_YouTube()
    {
        Application.OpenURL("https://www.youtube.com/user/ExampleGameStudio");
    }

    public void UI_Discord()
    {
        Application.OpenURL("https://discord.me/examplegame");
    }

    public void UI_Reddit()
    {
        Application.OpenURL("https://www.reddit.com/r/ExampleGameOnline/");
    }

    public void UI_Twitter()
    {
        Application.OpenURL("https://twitter.com/ExampleGameOnline");
    }

    public void UI_Facebook()
    {
        Application.OpenURL("https://www.facebook.com/ExampleGameOnline/");
    }
}
