/*
 * Builds the social and news pages and the frame's shared popups and tools in code; the three
 * partial methods hand their roots to SocialPages. SocialPages has its own Body, which unlike
 * PageParts.Body stretches nothing, and its own Popup, which fades the popup's CanvasGroup instead
 * of scaling a Body child, so texts and buttons go straight on the popup. List rows, news items
 * and leaderboard entries are prefabs for the controllers to instantiate. Frame builds the
 * details, feedback, settings and leaderboard popups before the buttons that open them, since each
 * button needs its popup as target.
 */
using System;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	internal static partial class Scenes
	{
		static partial void BuildSocialPage(GameObject root) { SocialPages.Social(root); }
		static partial void BuildNewsPage(GameObject root) { SocialPages.News(root); }
		static partial void BuildFramePopups(GameObject root) { SocialPages.Frame(root); }

		/// <summary>
		/// The social page (friends, challenges, invite, players online), the news page, and the
		/// frame's popups and tools (error popup, toasts, player details, settings, feedback,
		/// leaderboard, deep links, the debug menu), with the buttons on the top panel and the shelf
		/// that reach them.
		/// </summary>
		static class SocialPages
		{
			internal static void Social(GameObject root)
			{
				// The body carries both controllers: the screen component keeps the popups, the
				// list component the row prefabs.
				var body = Body(root, typeof(SocialScreenController), typeof(SocialItemListController));
				var screen = body.GetComponent<SocialScreenController>();
				ButtonTo("InviteButton", body.transform, screen, "UI_InviteFriend", "Invite a friend");
				UI("PlayersOnline", body.transform, typeof(TextMeshProUGUI), typeof(PlayersOnlineText));

				var list = body.GetComponent<SocialItemListController>();
				list.m_SocialItemListRoot = UI("List", body.transform);
				// The callback gets the named root object and returns the component to keep, here
				// the separator's SocialListSeperatorItem.
				list.m_SeperatorPrefab = Prefab("Separator", go =>
				{
					var separator = go.AddComponent<SocialListSeperatorItem>();
					separator.m_Text = PageParts.Text("Title", go.transform);
					return separator;
				});
				// The two info rows hold only a text and keep the root object itself.
				list.m_ChallengeListInfoPrefab = Prefab("ChallengesInfo", go => { PageParts.Text("Text", go.transform, "No challenges: battle a friend!"); return go; });
				list.m_FriendsListInfoPrefab = Prefab("FriendsInfo", go => { PageParts.Text("Text", go.transform, "No friends yet: invite one!"); return go; });
				list.m_FriendListItemPrefab = Prefab("FriendRow", go =>
				{
					var row = go.AddComponent<FriendsListEntryItem>();
					row.m_FriendName = PageParts.Text("Name", go.transform);
					row.m_Avatar = Picture("Avatar", go.transform);
					row.m_OnlineStateText = PageParts.Text("Status", go.transform);
					// Row buttons target the row's own component, so each instantiated row gets
					// its own clicks.
					ButtonTo("RemoveButton", go.transform, row, "UI_Remove", "Remove");
					ButtonTo("BattleButton", go.transform, row, "UI_Battle", "Battle");
					return row;
				});
				list.m_PendingChallengeItemPrefab = Prefab("ChallengeRow", go =>
				{
					var row = go.AddComponent<PendingChallengeEntryItem>();
					row.m_UserNameText = PageParts.Text("Name", go.transform);
					row.m_UserAvatar = Picture("Avatar", go.transform);
					ButtonTo("AcceptButton", go.transform, row, "UI_AcceptChallenge", "Accept");
					ButtonTo("DeclineButton", go.transform, row, "UI_DeclineChallenge", "Decline");
					return row;
				});

				// Cancel is the only control; it calls the popup's FriendChallengePopupController.
				var waiting = Popup("WaitingForOpponentPopup", body.transform, "Waiting for your friend to accept...", typeof(FriendChallengePopupController));
				ButtonTo("CancelButton", waiting.transform, waiting.GetComponent<FriendChallengePopupController>(), "UI_Cancel", "Cancel");
				screen.m_WaitingForOpponentPopup = waiting;
				// The joining popup gets no button, so nothing in it dismisses it.
				screen.m_JoiningChallengePopup = Popup("JoiningChallengePopup", body.transform, "Joining the battle...");
				screen.m_ChallengeDeclinedPopup = Popup("ChallengeDeclinedPopup", body.transform, "Your friend declined the battle.");
				ButtonTo("OkButton", screen.m_ChallengeDeclinedPopup.transform, screen.m_ChallengeDeclinedPopup, "OnDismiss", "OK");
				// The confirm component keeps the PopupBase on its own object; Yes and No call the
				// component, not PopupBase.
				var confirm = Popup("RemoveFriendPopup", body.transform, "Remove this friend?", typeof(RemoveFriendConfirmPopup)).GetComponent<RemoveFriendConfirmPopup>();
				confirm.m_Popup = confirm.GetComponent<PopupBase>();
				ButtonTo("YesButton", confirm.transform, confirm, "UI_Yes", "Yes");
				ButtonTo("NoButton", confirm.transform, confirm, "UI_No", "No");
				screen.m_ConfirmPopup = confirm;
			}

			internal static void News(GameObject root)
			{
				var news = Body(root, typeof(NewsScreenController)).GetComponent<NewsScreenController>();
				news.m_ItemListRoot = UI("Items", news.transform).transform;
				news.m_ItemPrefab = Prefab("NewsItem", go =>
				{
					var item = go.AddComponent<NewsListItemComponent>();
					item.m_CategoryText = PageParts.Text("Category", go.transform);
					item.m_TitleText = PageParts.Text("Title", go.transform);
					item.m_AgeText = PageParts.Text("Age", go.transform);
					item.m_IconImage = Picture("Icon", go.transform);
					// Basic with a null target leaves the click event empty; the item component is
					// given the BasicButton itself.
					item.m_ActionButton = Basic("ActionButton", go.transform, null, null, "");
					item.m_NewIndicatorObject = PageParts.Text("New", go.transform, "NEW").gameObject;
					return item;
				});
				news.m_FooterPrefab = Prefab("Footer", go =>
				{
					var footer = go.AddComponent<NewsListFooterComponent>();
					// Each site name S gives a button SButton labelled S that calls UI_S on the
					// footer.
					foreach (var site in new[] { "YouTube", "Discord", "Reddit", "Twitter", "Facebook" })
						ButtonTo(site + "Button", go.transform, footer, "UI_" + site, site);
					return go;
				});
				news.m_DetailsPrefab = Prefab("NewsDetails", go =>
				{
					var details = go.AddComponent<NewsDetailsComponent>();
					details.m_CategoryText = PageParts.Text("Category", go.transform);
					details.m_AgeText = PageParts.Text("Age", go.transform);
					details.m_HeaderImage = Picture("Header", go.transform);
					details.m_BodyText = PageParts.Text("Body", go.transform);
					// Back and Open likewise get no listeners here.
					details.m_BackButton = Basic("BackButton", go.transform, null, null, "Back");
					details.m_ActionButton = Basic("ActionButton", go.transform, null, null, "Open");
					return details;
				});
			}

			internal static void Frame(GameObject root)
			{
				var frame = root.GetComponent<MainFrameController>();
				// The overlay canvas covers the screen (stretched over it and centred on it) and the swiping pages fill it, so a swipe moves a page width.
				root.transform.localPosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
				// Zero-to-one anchors with a zero sizeDelta make each rect exactly its parent's
				// size.
				foreach (var stretched in new[] { frame.m_Swipie.transform, frame.m_ContentRoot.transform })
				{
					var rect = (RectTransform)stretched;
					rect.anchorMin = Vector2.zero;
					rect.anchorMax = Vector2.one;
					rect.sizeDelta = Vector2.zero;
				}
				// Null text gives no Text child; the message goes to the separate Message text.
				var error = Popup("ErrorPopup", root.transform, null, typeof(ErrorMessagePopupController));
				frame.m_ErrorPopup = error.GetComponent<ErrorMessagePopupController>();
				frame.m_ErrorPopup.m_Popup = error;
				frame.m_ErrorPopup.m_ErrorMessageText = PageParts.Text("Message", error.transform);
				ButtonTo("OkButton", error.transform, error, "OnDismiss", "OK");

				// Toasts: shown for a few seconds each; the hold tween's end calls the manager back.
				var toast = UI("Toast", root.transform, typeof(Canvas), typeof(ToastManager), typeof(DOTweenAnimation));
				var toasts = toast.GetComponent<ToastManager>();
				toasts.m_ToastRootCanvas = toast.GetComponent<Canvas>();
				toasts.m_ToastIcon = Picture("Icon", toast.transform);
				toasts.m_ToastText = PageParts.Text("Text", toast.transform);
				toasts.m_ToastActionButton = Basic("ActionButton", toast.transform, null, null, "");
				var hold = toast.GetComponent<DOTweenAnimation>();
				// Scaling to one, a new UI object's default scale, changes nothing on an untouched
				// toast, so the tween works as a 3-second wait; autoKill off lets it replay for
				// each toast.
				hold.animationType = DOTweenAnimationType.Scale;
				hold.endValueV3 = Vector3.one;
				hold.duration = 3f;
				hold.autoPlay = hold.autoKill = false;
				hold.onComplete.AddPersistentListener(toasts, "AnimCallback_OnHideAnimComplete");

				// Built before the top panel, whose player button opens it.
				var details = PlayerDetails(root);
				// Built before settings, whose Feedback button opens it.
				var feedback = Popup("FeedbackPopup", root.transform, "Tell us what you think", typeof(SubmitFeedback));
				var submit = feedback.GetComponent<SubmitFeedback>();
				submit.m_FeedbackBody = UI("Body", feedback.transform, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
				ButtonTo("SendButton", feedback.transform, submit, "UI_SendFeedback", "Send");
				ButtonTo("CloseButton", feedback.transform, feedback, "OnDismiss", "Close");
				// The thank-you popup is a sibling under the root, not a child of the feedback
				// popup.
				submit.m_SubmittedPopup = Popup("FeedbackSentPopup", root.transform, "Thank you for your feedback!");
				ButtonTo("OkButton", submit.m_SubmittedPopup.transform, submit.m_SubmittedPopup, "OnDismiss", "OK");

				var settings = Popup("SettingsPopup", root.transform, "Settings", typeof(SettingsPopup));
				var options = settings.GetComponent<SettingsPopup>();
				// Support is badged; Music and Sound are each passed to MuteToggle with an audio
				// group and a key.
				options.m_SupportButton = Badged(Basic("SupportButton", settings.transform, options, "UI_Support", "Support"));
				MuteToggle(Basic("MusicButton", settings.transform, options, "UI_ToggleMusic", "Music"), GameAudio.MusicGroup, "MusicEnabled");
				MuteToggle(Basic("SoundButton", settings.transform, options, "UI_ToggleSound", "Sound"), GameAudio.SoundGroup, "SoundEnabled");
				// The component gets the connect and disconnect buttons as GameObjects, not as
				// Buttons.
				options.m_FacebookDisconnectedButton = ButtonTo("FacebookConnectButton", settings.transform, options, "UI_OnConnectFacebook", "Connect Facebook").gameObject;
				options.m_FacebookConnectedButton = ButtonTo("FacebookDisconnectButton", settings.transform, options, "UI_OnDisconnectFacebook", "Disconnect Facebook").gameObject;
				ButtonTo("FeedbackButton", settings.transform, feedback, "ShowPopup", "Feedback");
				ButtonTo("CloseButton", settings.transform, settings, "OnDismiss", "Close");

				var board = Popup("LeaderboardPopup", root.transform, "Leaderboard", typeof(LeaderboardController));
				var leaderboard = board.GetComponent<LeaderboardController>();
				leaderboard.m_EntryListRoot = UI("Entries", board.transform);
				leaderboard.m_LeaderboardEntryPrefab = Prefab("Entry", go =>
				{
					var entry = go.AddComponent<LeaderboardEntry>();
					entry.m_BackingImage = Picture("Backing", go.transform);
					entry.m_RankText = PageParts.Text("Rank", go.transform);
					entry.m_NameText = PageParts.Text("Name", go.transform);
					entry.m_ScoreText = PageParts.Text("Score", go.transform);
					// Backings are white and light grey (0.9 per channel); the local player's
					// entry uses yellow.
					entry.m_BackingColour1 = Color.white;
					entry.m_BackingColour2 = new Color(0.9f, 0.9f, 0.9f, 1f);
					entry.m_LocalPlayerColour = Color.yellow;
					return entry;
				});
				ButtonTo("CloseButton", board.transform, board, "OnDismiss", "Close");

				// The top panel's buttons: the player (avatar and name), the leaderboard and the settings.
				var top = frame.m_TopPanel.transform;
				// The button's own Image shows the local player's avatar, and a click shows the
				// details popup.
				var player = UI("PlayerButton", top, typeof(Image), typeof(Button), typeof(AvatarImage));
				player.GetComponent<AvatarImage>().m_IsLocalPlayerAvatarImage = true;
				player.GetComponent<AvatarImage>().m_Image = player.GetComponent<Image>();
				player.GetComponent<Button>().onClick.AddPersistentListener(details, "ShowPopup");
				var name = UI("Name", player.transform, typeof(TextMeshProUGUI), typeof(DisplayNameText));
				name.GetComponent<DisplayNameText>().NameText = name.GetComponent<TextMeshProUGUI>();
				ButtonTo("LeaderboardButton", top, board, "ShowPopup", "Leaderboard");
				// The settings button is badged and also gets a notification setter component.
				Badged(Basic("SettingsButton", top, settings, "ShowPopup", "Settings")).gameObject.AddComponent<HelpshiftNotificationSetter>();

				// The social button's badge counts the pending challenges.
				var social = frame.m_ShelfController.m_Buttons.Select(b => b.GetComponent<BasicButton>()).FirstOrDefault(b => b.name == "SocialButton");
				// With no such button the social badge is not made.
				if (social != null)
				{
					social.gameObject.AddComponent<SocialScreenNotificationSetter>().m_Button = Badged(social);
				}

				Object("DeepLinkHandler", root.transform, typeof(DeepLinkHandler));
				// The loader's downloader goes with the loader; the news images are downloaded by this one.
				Object("FileDownloader", root.transform, typeof(FileDownloader));

				// The developer tools, switched on for a developer account; the menu keeps itself (and the network window) across scenes.
				var tools = Object("DebugTools", root.transform, typeof(DebugEnabler));
				// The menu, and the network window under it, are children of the DebugEnabler
				// object.
				var menu = Object("DebugMenu", tools.transform, typeof(Ixrero.MagicBrickWars.Debugging.DebugMenu));
				var network = UI("NetworkDebugWindow", menu.transform, typeof(NetworkDebugWindow)).GetComponent<NetworkDebugWindow>();
				// Each public Text field gets a Text child named after the field minus its first
				// two characters, e.g. m_X gives X.
				foreach (var field in typeof(NetworkDebugWindow).GetFields().Where(f => f.FieldType == typeof(Text)))
				{
					field.SetValue(network, UI(field.Name.Substring(2), network.transform, typeof(Text)).GetComponent<Text>());
				}
			}

			/// <summary>The player details popup: the name field, the avatars to pick from, save and close.</summary>
			static PopupBase PlayerDetails(GameObject root)
			{
				var popup = Popup("PlayerDetailsPopup", root.transform, "Player details", typeof(UserDetailsPopup));
				var details = popup.GetComponent<UserDetailsPopup>();
				// The EventTrigger makes a pointer click on the field call UI_BeginEditingName.
				var field = UI("NameField", popup.transform, typeof(TMP_InputField), typeof(EventTrigger));
				details.m_DisplaNameText = field.GetComponent<TMP_InputField>();
				var select = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
				select.callback.AddPersistentListener(details, "UI_BeginEditingName");
				field.GetComponent<EventTrigger>().triggers.Add(select);
				var avatars = UI("Avatars", popup.transform, typeof(AvatarSelectionContainer)).GetComponent<AvatarSelectionContainer>();
				avatars.m_ContainerRoot = avatars.gameObject;
				avatars.m_SelectButtonPrefab = Prefab("AvatarButton", go =>
				{
					var image = go.AddComponent<Image>();
					var button = go.AddComponent<AvatarSelectButton>();
					go.GetComponent<AvatarImage>().m_Image = image;
					button.m_SelectedBorder = UI("Selected", go.transform);
					// The click targets the prefab's own AvatarSelectButton, so each instance
					// calls its own.
					go.AddComponent<Button>().onClick.AddPersistentListener(button, "UI_SelectAvatar");
					return button;
				});
				details.m_SaveButton = Basic("SaveButton", popup.transform, details, "UI_OnSave", "Save");
				ButtonTo("CloseButton", popup.transform, popup, "OnDismiss", "Close");
				return popup;
			}

			/// <summary>The page's body, which the frame switches on while the page is in view.</summary>
			static GameObject Body(GameObject root, params Type[] components)
			{
				// CanvasGroup comes first, then the page's components, all on one Body registered
				// with FrameContent.
				var body = UI("Body", root.transform, new[] { typeof(CanvasGroup) }.Concat(components).ToArray());
				root.GetComponent<FrameContent>().m_BodyGameObject = body;
				return body;
			}

			/// <summary>A popup, hidden until shown: a quick fade in and out whose ends call PopupBase back, and its text.</summary>
			static PopupBase Popup(string name, Transform parent, string text, params Type[] components)
			{
				// PopupBase is always added, so callers pass only their extra components.
				var go = UI(name, parent, new[] { typeof(CanvasGroup), typeof(PopupBase) }.Concat(components).ToArray());
				var popup = go.GetComponent<PopupBase>();
				popup.m_canvasGroup = go.GetComponent<CanvasGroup>();
				// Two fades on the popup itself: AnimateIn to alpha 1 and AnimateOut to 0, 0.05
				// seconds each, not auto-played or killed so they can replay.
				foreach (var (id, alpha, done) in new[] { ("AnimateIn", 1f, "OnAnimateInComplete"), ("AnimateOut", 0f, "OnAnimateOutComplete") })
				{
					var fade = go.AddComponent<DOTweenAnimation>();
					fade.id = id;
					fade.animationType = DOTweenAnimationType.Fade;
					fade.endValueFloat = alpha;
					fade.duration = 0.05f;
					fade.autoPlay = fade.autoKill = false;
					fade.onComplete.AddPersistentListener(popup, done);
				}
				if (text != null) PageParts.Text("Text", go.transform, text);
				// Starts inactive, like PageParts.Popup.
				go.SetActive(false);
				return popup;
			}

			/// <summary>A prefab (an object in no scene) built by the callback.</summary>
			static T Prefab<T>(string name, Func<GameObject, T> build) where T : UnityEngine.Object
			{
				return EngineLoop.Prefab(() => build(UI(name)));
			}

			static Image Picture(string name, Transform parent)
			{
				return UI(name, parent, typeof(Image)).GetComponent<Image>();
			}

			/// <summary>A button whose click calls the target's method (the scene's persistent call), with its label.</summary>
			static Button ButtonTo(string name, Transform parent, UnityEngine.Object target, string method, string label)
			{
				// Unlike PageParts.Button no Image is added, so the button has no graphic of its
				// own.
				var button = UI(name, parent, typeof(Button)).GetComponent<Button>();
				button.onClick.AddPersistentListener(target, method);
				PageParts.Text("Label", button.transform, label);
				return button;
			}

			/// <summary>The game's BasicButton: its Button, label and click event (calling the target's method, if any).</summary>
			static BasicButton Basic(string name, Transform parent, UnityEngine.Object target, string method, string label)
			{
				var go = UI(name, parent, typeof(Button), typeof(BasicButton));
				var basic = go.GetComponent<BasicButton>();
				// m_Text holds the label, while the Label text child starts empty.
				basic.m_Text = label;
				basic.m_Size = BasicButton.ButtonSize.CustomSize;
				// A fresh event, so with a null target a click has no listener.
				basic.m_OnClicked = new Button.ButtonClickedEvent();
				if (target != null) basic.m_OnClicked.AddPersistentListener(target, method);
				basic.m_SubElements.m_Button = go.GetComponent<Button>();
				basic.m_SubElements.m_Text = PageParts.Text("Label", go.transform);
				return basic;
			}

			/// <summary>Gives the button a notification badge (shown while its count is above zero).</summary>
			static BasicButton Badged(BasicButton button)
			{
				// The badge is a text child; the sub-elements use it as both the notification
				// object and its text.
				var badge = PageParts.Text("Badge", button.transform);
				button.m_SubElements.m_NotificationComponent = badge.gameObject;
				button.m_SubElements.m_NotificationText = badge;
				return button;
			}
		}
	}
}
