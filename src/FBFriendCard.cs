/*
 * A recyclable list card for one friend: SetData stores the user and shows its name, UpdatePhoto
 * replaces the photo, and clicking toggles a mark. Reset clears the user and mark so the card can
 * be reused.
 */
using UnityEngine;

using PriveLio;

public class FBFriendCard : BMRecycler
{
	public GameObject mark;
	public TextMesh nameLabel;
	public SpriteRenderer photoFrame;

	private FBUser user;
	private bool didMark = false;

	public FBUser User
	{
		get
		{
			return this.user;
		}
	}

	public bool DidMark
	{
		get
		{
			return this.didMark;
		}
		set
		{
			this.didMark = value;
			mark.SetActive(didMark);
		}
	}

	public override void Reset()
	{
		base.Reset();

		this.user = null;
		this.DidMark = false;
	}

	void OnClickSelf()
	{
		BMSoundHelper.Play("button_click", false, 1f);

		this.DidMark = !this.DidMark;
	}

	public void SetData(FBUser _user)
	{
		this.user = _user;

		UpdateUserInfo();
	}

	public void UpdatePhoto(Texture2D picture)
	{
		if (picture != null)
		{
			Rect rect = new Rect(0, 0, picture.width, picture.height);
			Vector2 pivot = new Vector2(0, 0);
			// Pivot (0, 0) is the bottom-left corner and 40 pixels make one world unit; a null
			// picture leaves the old sprite.
			this.photoFrame.sprite = Sprite.Create(picture, rect, pivot, 40);
		}
	}

	void UpdateUserInfo()
	{

		this.nameLabel.text = this.user.Name;
	}
}
