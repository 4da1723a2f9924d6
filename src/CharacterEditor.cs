/*
 * Drives a character customisation screen: it shows a rotating copy of a character model and lets
 * the user preview and buy skin textures, tattoos and call sounds for the main character and
 * related characters. The model is instantiated from the prefab passed to SetCharacter, and asset
 * lists are loaded from Resources only on the first Init. Each later Init, run on every enable,
 * reloads the saved choices from Controller. One shared pool of option toggles is rebuilt for
 * whichever category is active, and a click on a toggle previews that item even when it is locked.
 * Only purchased choices are written back when the object is disabled, and DonePressed applies
 * them to the live player and family.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharacterEditor : MonoBehaviour
{
	public ToggleGroup characterToggleGroup;
	public ToggleGroup typeToggleGroup;
	public Toggle mainCharacterToggle;
	public Toggle[] mainCharacterFamilyToggles;
	/// <summary>
	/// One pool of option buttons serves the texture, tattoo and call-sound lists in turn. Entries
	/// past the current list's length are hidden, and the rest are re-initialised each time a list
	/// is built.
	/// </summary>
	public KTToggle[] optionToggles;
	private Sprite[] textureButtonsSprites;
	public Sprite[] callButtonSprites;
	private Sprite[] tatooButtonsSprites;
	private AudioClip[] callSounds;
	public Button purchaseButton;
	public Text priceText;
	public Text currencyText;
	public Transform characterAnimatorParentTransform;
	public Light characterLight;
	private Animator characterAnimator;
	private SkinnedMeshRenderer[] characterRenderers;
	[HideInInspector]
	public Material[] mats;
	[HideInInspector]
	public Texture[] tatooTextures;
	public bool canEditBaby;
	public GameObject[] babyItems;
	/// <summary>
	/// Selects whose slot in the per-character arrays is being edited. OnSelectCharacterToggle sets
	/// 0 for main, 1 for mate, 2 and 3 for the family toggles and 4 for offspring.
	/// </summary>
	private int characterIndex;
	/// <summary>
	/// Holds the texture chosen for each character, which can be a locked item being previewed.
	/// OnDisable and DonePressed act on an entry only after Controller reports it as purchased.
	/// </summary>
	private int[] charactersTextureIndexes;
	private int callSoundIndex;
	private int[] charactersTatooIndexes;
	private AudioSource callSoundSource;
    private EditorType editorType;
	public int tatooMatIndex = 1;
	/// <summary>
	/// Tattoo indices up to and including this value are unlocked by crafting rather than bought.
	/// With the default of 4, indices 0 to 4 are treasure tattoos and index 5 onward costs
	/// tatooPurchasePrice.
	/// </summary>
	public int maxTreastureTatoos = 4;
	private Vector3? characterInitialAngles = null;
	private string texturePropertyName;
	private const int texturePurchasePrice = 5000;
	private const int tatooPurchasePrice = 5000;
	private const int callSoundPurchasePrice = 1000;
	private bool isInitiallyPopuplated;
	private Animator characterEditorPrefab;

	/// <summary>
	/// The model, the texture shader property and the light are set here before Init runs. The
	/// first Init instantiates characterEditorPrefab, so this call has to come before the first
	/// population.
	/// </summary>
	public void SetCharacter(Animator characterPrefab, string texturePropertyName, float lightIntensity)
	{
		this.texturePropertyName = texturePropertyName;
		this.characterEditorPrefab = characterPrefab;
		this.characterLight.intensity = lightIntensity;
		Init();
	}

	private void Init()
	{
		// The model instance, the materials and the asset lists are built only once. Later calls
		// skip this block and only refresh the selections and the UI.
		if ( isInitiallyPopuplated == false )
		{
			characterAnimator = Instantiate(characterEditorPrefab, characterAnimatorParentTransform);
			characterAnimator.transform.localEulerAngles = characterEditorPrefab.transform.localEulerAngles;
			characterAnimator.transform.localScale = characterEditorPrefab.transform.localScale;

			characterRenderers = characterAnimator.GetComponent<ChildRenderersSelection>().childRenderers;
			// Assets are sorted by the number after their name prefix, so "_10" comes after "_2"
			// instead of in text order. Each asset name must end in an integer, because int.Parse
			// throws otherwise.
			textureButtonsSprites = Resources.LoadAll<Sprite>("SkinTextureButtons").OrderBy(t => int.Parse(t.name.Replace("SkinTextureButton_", string.Empty))).ToArray();
			Texture[] skinTextures = Resources.LoadAll<Texture>("SkinTextures").OrderBy(t => int.Parse(t.name.Replace("SkinTexture_", string.Empty))).ToArray();

			mats = new Material[skinTextures.Length];
			for (int i = 0; i < skinTextures.Length; i++)
			{
				// Each skin material copies the first renderer's material and changes only the
				// texture property, so every skin keeps the same shader and settings.
				mats[i] = new  Material(characterRenderers[0].material);
				mats[i].SetTexture(texturePropertyName, skinTextures[i]);
			}

			tatooButtonsSprites = Resources.LoadAll<Sprite>("TatooTextureButtons").OrderBy(t => int.Parse(t.name.Replace("TatooButton_", string.Empty))).ToArray();
			tatooTextures = Resources.LoadAll<Texture>("TatooTextures").OrderBy(t => int.Parse(t.name.Replace("Tatoo_", string.Empty))).ToArray();

			callSounds = Resources.LoadAll<AudioClip>("Sounds/Call").OrderBy(t => int.Parse(t.name.Replace("Player-Call-Sound_", string.Empty))).ToArray();
			isInitiallyPopuplated = true;
		}
		
		// Null means not yet captured. The parent's rotation is recorded once, so each opening
		// starts the model from the same facing.
		if (characterInitialAngles == null)
		{
			characterInitialAngles = characterAnimator.transform.parent.eulerAngles;
		}
		characterAnimator.transform.eulerAngles = characterInitialAngles.Value;
		characterAnimator.enabled = true;
		characterAnimator.SetTrigger("Idle");

		// The selection arrays are rebuilt from Controller on every Init, so unsaved previews from
		// an earlier opening are dropped.
		charactersTextureIndexes = new int[mats.Length];
		charactersTatooIndexes = new int[tatooTextures.Length];

		//store playerTexture ID to characters
		for (int i = 0; i < charactersTextureIndexes.Length; i++)
		{
			charactersTextureIndexes[i] = Controller.GetTextureIndex(i);
		}

		//store playerSound id to characters
		callSoundIndex = Controller.GetCallSoundIndex();
		for (int i = 0; i < charactersTatooIndexes.Length; i++)
		{
			charactersTatooIndexes[i] = Controller.GetTatooIndex(i);
		}

		for (int i = 0; i < mainCharacterFamilyToggles.Length; i++)
		{
			// A family toggle can be used only when that member is both unlocked and a friend.
			// Member numbers start at 1 because toggle i stands for member i + 1.
			mainCharacterFamilyToggles[i].interactable = Controller.IsFamilyMemberUnlocked(i + 1) && Controller.IsFamilyFriend(i + 1);
		}

		UpdateCurrencyText();

		for (int i = 0; i < mats.Length; i++)
		{
			SetMaterial(mats[charactersTextureIndexes[i]]);
		}

		// The list for the type toggle that is currently on is built, so reopening the screen
		// shows the category that was last left selected.
		foreach (Transform t in typeToggleGroup.transform)
		{
			if (t.gameObject.activeSelf)
			{
				Toggle tog = t.GetComponent<Toggle>();
				if (tog.isOn)
				{
					OnSelectTypeToggle(tog);
				}
			}
		}

		// The AudioSource is added only once, which keeps repeated enables from stacking
		// components. Its volume is taken from the SFX setting at that moment.
		if ( callSoundSource == null )
		{
			callSoundSource = GetAudioSource(Controller.GetSFXValue(), false);
		}

		int textureIndex = GetActiveTextureIndex();
		// The purchase button is set up for the current character's saved texture and then for its
		// tattoo.
		this.SelectedTexture( textureIndex, Controller.IsTexturePurchased(characterIndex, textureIndex));

		int tatooIndex = GetActiveTatooIndex();
		this.SelectedTatoo( tatooIndex, Controller.IsTatooPurchased(characterIndex, tatooIndex));

		for (int i = 0; i < babyItems.Length; i++)
		{
			babyItems[i].SetActive(canEditBaby);
		}
	}

	private void OnEnable() {
		Init();
	}

	private void OnDisable()
	{
		// Turning off the animator also stops the rotation in Update, which checks this flag.
		this.characterAnimator.enabled = false;

		//chech texture indexes
		for (int i = 0; i < this.charactersTextureIndexes.Length; i++)
		{
			// Only purchased selections are saved. For example, if a character is left previewing
			// locked texture 3, its stored index stays unchanged and the next Init loads the old
			// one.
			if (Controller.IsTexturePurchased(i, charactersTextureIndexes[i]) == true)
			{
				Controller.SetTextureIndex(i, charactersTextureIndexes[i]);
			}
		}

		if (Controller.IsCallSoundPurchased(callSoundIndex) == true)
		{
			Controller.SetCallSoundIndex( this.callSoundIndex );
		}

		for (int i = 0; i < this.charactersTatooIndexes.Length; i++)
		{
			if (Controller.IsTatooPurchased(i, charactersTatooIndexes[i]) == true)
			{
				Controller.SetTatooIndex(i, charactersTatooIndexes[i]);
			}
		}

	}

	private void Update()
	{
		if ( this.characterAnimator.enabled == true )
		{
			// The turntable turns 20 degrees per second about the parent's Y axis. It uses
			// unscaled time, so it keeps turning while Time.timeScale is 0.
			characterAnimator.transform.parent.Rotate(0.0f, Time.unscaledDeltaTime * 20.0f, 0.0f);
		}
	}

	void SetupTextureItems()
	{
        // Handlers from every list are removed before the texture handler is added. Otherwise each
        // rebuild would add another delegate, and one click would call several handlers.
        RemoveCallSoundItems();
        RemoveTatooItems();
        EnableCharacterToggles(true);
        
		RemoveTextureItems();

		editorType = EditorType.kTexture;

		int textureIndex = GetActiveTextureIndex();

		for (int i = 0; i < optionToggles.Length; i++)
		{
			if (i < textureButtonsSprites.Length)
			{
				bool isOn = false;

				if (i == textureIndex)
				{
					isOn = true;
				}
				// The lock state is read for the character being edited, so the same index can be
				// unlocked for one character and locked for another.
				bool isUnlocked = Controller.IsTexturePurchased(characterIndex, i);
				optionToggles[i].Init(textureButtonsSprites[i], i, isOn, isUnlocked );
                optionToggles[i].onClickCallback += SelectedTexture;
			}
			else
			{
				optionToggles[i].gameObject.SetActive(false);
			}
		}
	}

	private void RemoveTextureItems()
	{
		for (int i = 0; i < optionToggles.Length; i++)
		{
            optionToggles[i].onClickCallback -= SelectedTexture;
		}
	}

    void SetupTatooItems()
    {
        RemoveTextureItems();
        RemoveCallSoundItems();
        EnableCharacterToggles(true);

        RemoveTatooItems();

        editorType = EditorType.kTatoo;

        int tatooIndex = GetActiveTatooIndex();

        for (int i = 0; i < optionToggles.Length; i++)
        {
            if (i < tatooButtonsSprites.Length)
            {
                bool isOn = false;

                if (i == tatooIndex)
                {
                    isOn = true;
                }

                bool isUnlocked = false;

                // Treasure tattoos depend on crafting, not on per-character purchase. A crafted
                // one is recorded as purchased for the current character while the list is built,
                // so the save checks in OnDisable and DonePressed accept it.
                if (i <= maxTreastureTatoos)
                {
                    isUnlocked = Controller.IsTatooCrafted(i);

                    if ( isUnlocked == true)
                    {
                        Controller.PurchaseTatoo(characterIndex, i);
                    }
                }
                else
                {
                    isUnlocked = Controller.IsTatooPurchased(characterIndex, i);

                }

                optionToggles[i].Init(tatooButtonsSprites[i], i, isOn, isUnlocked);
                optionToggles[i].onClickCallback += SelectedTatoo;
            }
            else
            {
                optionToggles[i].gameObject.SetActive(false);
            }
        }
    }

    private void RemoveTatooItems()
    {
        for (int i = 0; i < optionToggles.Length; i++)
        {
            optionToggles[i].onClickCallback -= SelectedTatoo;
        }
    }

    private void PlayButtonClickSound()
    {
        if ( GameController.SharedController() )
        {
            GameController.SharedController().soundManager.PlayButtonClickSound();
        }
    }

    private void PlayPurchaseSound()
    {
        if (GameController.SharedController())
        {
            GameController.SharedController().soundManager.PlayNewItemPurchaseSound();
        }
    }

	void SetupCallSoundItems( )
	{
        RemoveTatooItems();
        RemoveTextureItems();
        // The call sound is a single index shared by everyone, so character switching is turned
        // off while that list is shown.
        EnableCharacterToggles(false);

        RemoveCallSoundItems();

        editorType = EditorType.kCallSound;

		for ( int i = 0; i < optionToggles.Length; i++ )
		{
			if (i < callSounds.Length)
			{
				bool isOn = false;

				if ( i == callSoundIndex )
				{
					isOn = true;
				}
                bool isUnlocked = Controller.IsCallSoundPurchased(i);
                // The button sprites are indexed by the call-sound count, so callButtonSprites
                // needs at least as many entries as there are clips in Sounds/Call.
                optionToggles[i].Init(callButtonSprites[i], i, isOn, isUnlocked);
                optionToggles[i].onClickCallback += SelectedCallSound;
			}
			else
			{
				optionToggles[i].gameObject.SetActive(false);
			}
		}
	}

	private void RemoveCallSoundItems()
	{
		for (int i = 0; i < optionToggles.Length; i++)
		{
            optionToggles[i].onClickCallback -= SelectedCallSound;
		}
	}

	void SetMaterial(Material mat)
	{
		for (int i = 0; i < characterRenderers.Length; i++)
		{
			characterRenderers[i].material = mat;
		}
	}

	void SetTatoo(Texture texture)
	{
		for (int i = 0; i < characterRenderers.Length; i++)
		{
			// The tattoo texture goes into the material slot at tatooMatIndex of every renderer,
			// so each renderer needs more than tatooMatIndex material slots.
			characterRenderers[i].materials[tatooMatIndex].mainTexture = texture;
		}
	}

	int GetActiveTextureIndex()
	{
		return this.charactersTextureIndexes[this.characterIndex];
	}

	int GetActiveTatooIndex()
	{
		return this.charactersTatooIndexes[this.characterIndex];
	}

	void UpdateCurrencyText()
	{
		currencyText.text = "POINTS: " + Controller.GetCurrency().ToString("n0");
	}

	/// <summary>
	/// The purchase button only becomes visible for a locked item. The material is applied either
	/// way, so a locked skin can be previewed before it is bought.
	/// </summary>
	void SelectedTexture( int index, bool isUnlocked)
	{
		if (isUnlocked == true)
		{
			purchaseButton.gameObject.SetActive(false);
		}
		else
		{
			purchaseButton.gameObject.SetActive(true);
			purchaseButton.interactable = true;
			priceText.text = "Unlock with " + texturePurchasePrice;
		}

		charactersTextureIndexes[this.characterIndex] = index;
		SetMaterial(mats[charactersTextureIndexes[this.characterIndex]]);
	}

	void SelectedCallSound(int index, bool isUnlocked)
	{
		if (isUnlocked == true)
		{
			purchaseButton.gameObject.SetActive(false);
		}
		else
		{
			purchaseButton.gameObject.SetActive(true);
			purchaseButton.interactable = true;
            priceText.text = "Unlock with " + callSoundPurchasePrice;
		}

		callSoundIndex = index;

        // Choosing an entry plays its clip at once as a preview, whether it is locked or not.
        callSoundSource.PlayOneShot(callSounds[index]);
	}

    void SelectedTatoo(int index, bool isUnlocked)
    {
        // Index 0 never shows the purchase button, whatever its lock state.
        if ( isUnlocked == true || index == 0 )
        {
            purchaseButton.gameObject.SetActive(false);
        }
        else
        {
            purchaseButton.gameObject.SetActive(true);
            // A locked treasure tattoo shows the button with a label but makes it
            // non-interactable, because it can only be unlocked by crafting.
            if (index <= maxTreastureTatoos)
            {
                priceText.text = "Unlock with Treasure";

                purchaseButton.interactable = false;
            }
            else
            {
                priceText.text = "Unlock with " + tatooPurchasePrice;
                purchaseButton.interactable = true;
            }
        }

        charactersTatooIndexes[characterIndex] = index;

        SetTatoo(tatooTextures[charactersTatooIndexes[characterIndex]]);
    }

	void EnableCharacterToggles( bool enable )
	{
		for (int i = 0; i < mainCharacterFamilyToggles.Length; i++)
		{
			// Only members that Init made usable are changed, so locked family toggles stay off
			// when enable is true.
			if ( Controller.IsFamilyMemberUnlocked( i + 1 ) && Controller.IsFamilyFriend(i + 1) )
			{
				mainCharacterFamilyToggles[i].interactable = enable;
			}
		}

		mainCharacterToggle.interactable = enable;
	}

	void OnSelectTypeToggle(Toggle toggle)
	{
		if (toggle.name.Contains("Texture"))
		{
			SetupTextureItems();
		}
        else if ( toggle.name.Contains("Tatoo") )
        {
            SetupTatooItems();
        }
		else if ( toggle.name.Contains("Call") )
		{
			SetupCallSoundItems();
		}
	}

	void OnSelectCharacterToggle(Toggle toggle)
	{
        // The names are checked in this order. "family_2" is tested inside the "family" branch,
        // because that name also contains "family" and would otherwise get index 2.
        if (toggle.name.Contains("main"))
        {
            characterIndex = 0;
        }
        else if (toggle.name.Contains("mate"))
		{
			characterIndex = 1;
		}
		else if (toggle.name.Contains("family"))
		{
            if (toggle.name.Contains("family_2"))
            {
                characterIndex = 3;
            }
            else
            {
                characterIndex = 2;
            }
		}
		else if (toggle.name.Contains("offspring"))
		{
			characterIndex = 4;
        }

        PlayButtonClickSound();

		// The new character's stored texture and tattoo are shown before its list is rebuilt.
		SetMaterial(mats[charactersTextureIndexes[characterIndex]]);
		SetTatoo(tatooTextures[charactersTatooIndexes[characterIndex]]);

        // Any category other than tattoo, including call sound, leads to the texture list.
        if ( editorType == EditorType.kTatoo)
        {
            SetupTatooItems();
        }
        else
        {
            SetupTextureItems();
        }

	}

	private AudioSource GetAudioSource(float volume, bool loop = false)
	{
		AudioSource newSource = this.gameObject.AddComponent<AudioSource>();
		newSource.playOnAwake = false;
		newSource.loop = loop;
		newSource.rolloffMode = AudioRolloffMode.Linear;
		newSource.volume = volume;

		return newSource;
	}

    #region Events

    public void OnCharacterTogglePressed()
	{
		Toggle toggle = characterToggleGroup.GetActive();
		OnSelectCharacterToggle(toggle);
	}

	public void OnTypeTogglePressed()
	{
		Toggle toggle = typeToggleGroup.GetActive();
		OnSelectTypeToggle(toggle);
        this.PlayButtonClickSound();
	}

	public void DonePressed()
	{
		// Nothing is applied without a live player, which also skips the family and cub updates.
		if ( GameController.SharedController().player == null )
		{
			return;
		}

		if ( Controller.IsTexturePurchased(0 , charactersTextureIndexes[0]) )
		{
			GameController.SharedController().player.UpdateMaterial( charactersTextureIndexes[0] );
		}

		if ( Controller.IsTatooPurchased(0 , charactersTatooIndexes[0]) )
		{
			GameController.SharedController().player.UpdateTatoo( charactersTatooIndexes[0] );
		}

        PlayButtonClickSound();

        List< FamilyMember > familyMembers = GameController.SharedController().player.familyMembers;

		// Family member i uses character slot i + 1, because slot 0 belongs to the player. For
		// example, familyMembers[0] is checked against charactersTextureIndexes[1].
		for ( int i = 0; i < familyMembers.Count; i++ )
		{
			if (Controller.IsTexturePurchased((i+1), charactersTextureIndexes[i+1]))
			{
				familyMembers[i].UpdateTexture();
			}

			if ( Controller.IsTatooPurchased( (i+1) , charactersTatooIndexes[i+1]))
			{
				familyMembers[i].UpdateTatoo();
			}
		}

		if (canEditBaby == true)
		{
			if (GameController.SharedController().player.cub != null)
			{
				GameController.SharedController().player.cub.UpdateTexture();
				GameController.SharedController().player.cub.UpdateTatoo();
			}
		}
	}

	public void PurchaseButtonPressed()
	{
		// The price starts at the texture price in case editorType matches none of the cases.
		int price = texturePurchasePrice;

        switch (editorType)
        {
            case EditorType.kTexture:
                price = texturePurchasePrice;
                break;
            case EditorType.kTatoo:
                price = tatooPurchasePrice;
                break;
            case EditorType.kCallSound:
                price = callSoundPurchasePrice;
                break;
        }

		// For example, with 4,000 points and a tattoo price of 5,000 the popup is shown and
		// nothing is spent.
		if (Controller.GetCurrency() < price)
		{
			GameController.SharedController().uiController.uIHandler.menuUI.upgradesUI.ShowLowCurrencyPopup();
			return;
		}

		Controller.UpdateCurrency(-price);
		UpdateCurrencyText();

		this.purchaseButton.gameObject.SetActive(false);

        if (editorType == EditorType.kTexture)
        {
            // The item bought is the one last previewed, because the Selected* callbacks store
            // each clicked index before the purchase button can be pressed.
            Controller.PurchaseTexture( this.characterIndex, this.GetActiveTextureIndex() );
        }
        else if (editorType == EditorType.kCallSound)
        {
            Controller.PurchaseCallSound(this.callSoundIndex);
        }
        else if (editorType == EditorType.kTatoo)
        {
            Controller.PurchaseTatoo(this.characterIndex, this.GetActiveTatooIndex());
        }

        // The current list is rebuilt so its toggles are re-initialised with the new unlock state
        // and the lock icon goes away. This call also plays the click sound, before the purchase
        // sound.
        this.OnTypeTogglePressed();

        this.PlayPurchaseSound();
	}

	public void OpenMe()
	{
		gameObject.SetActive(true);
	}

    #endregion
}
