/*
 * Runs an equipment shop screen where the player picks one of three categories (accessory, wand,
 * princess), browses its four tiers with Prev/Next arrows, previews each tier, and equips it or
 * pays gold for it. The browsing state is shared in four fields: the category string, the browsed
 * index, the pending price and the locked flags. ActivateItem recomputes them after every category
 * or index change, and EquipAccept reads them to charge gold, equip through EquipmentManager and
 * save. Back and Next first check the lock and the price, then may open a popup. After that they
 * start a fade-out, and OnFadeOutComplete swaps in the chosen window.
 */
using UnityEngine;

public class EquipmentWindow : Window
{
	/// <summary>
	/// Window that OnFadeOutComplete pushes: MainMenu on the Back paths, LevelSelector on the Next
	/// paths.
	/// </summary>
	private WindowID.ID oNextScreen;

	/// <summary>
	/// The four background sprite names SetPrincessBG picks for princess indices 0 to 3.
	/// </summary>
	private string oSprite_1 = "popupSpring";

	private string oSprite_2 = "popupSummer";

	private string oSprite_3 = "popupFall";

	private string oSprite_4 = "popupWinter";

	public UIButton oNextEquip;

	public UIButton oPrevEquip;

	public UIButton oAccessoryEquip;

	public UIButton oWandEquip;

	public UIButton oPrincessEquip;

	public UIButton oAcceptBtn;

	public UILabel oAcceptLabel;

	public UILabel oGoldLabel;

	public UILabel oMPLabel;

	public GameObject oMpStar_1;

	public GameObject oMpStar_2;

	public GameObject oMpStar_3;

	public UILabel oCastLabel;

	public GameObject oCastStar_1;

	public GameObject oCastStar_2;

	public GameObject oCastStar_3;

	public PlayerMenu m_PlayerMenu;

	public GameObject m_StatModif_MP_1;

	public GameObject m_StatModif_MP_2;

	public GameObject m_StatModif_MP_3;

	public GameObject m_StatModif_Cast_1;

	public GameObject m_StatModif_Cast_2;

	public GameObject m_StatModif_Cast_3;

	public UILabel m_LabelStat_MP_1;

	public UILabel m_LabelStat_MP_2;

	public UILabel m_LabelStat_MP_3;

	public UILabel m_LabelStat_Cast_1;

	public UILabel m_LabelStat_Cast_2;

	public UILabel m_LabelStat_Cast_3;

	public Animation PurchaseFx;

	public Animation oAccessoryBtnAnim;

	public Animation oWandBtnAnim;

	public Animation oPrincessBtnAnim;

	public UISprite oPopupSprite;

	public TutorialPanel[] m_TutoPanelsShop;

	/// <summary>
	/// Index of the tier being browsed in the current category. The arrows keep it within 0..3 by
	/// hiding Prev at 0 and Next at 3, since EquipNext and EquipPrev do no bounds check themselves.
	/// </summary>
	private int m_ParseActive;

	/// <summary>
	/// Holds "Accessory", "Wand" or "Princess", or stays empty until the first category is chosen.
	/// Every switch on it ignores the empty case.
	/// </summary>
	private string m_CurrentActive = string.Empty;

	/// <summary>
	/// Set by ActivateItem when the browsed tier is not unlocked. Back and Next then show
	/// LockedMessage instead of leaving.
	/// </summary>
	private bool m_isLocked;

	/// <summary>
	/// Price of the browsed tier when it is unlocked but not bought, otherwise 0. A nonzero value
	/// makes leaving ask for payment.
	/// </summary>
	private int m_BuyPrice;

	/// <summary>
	/// Set together with m_isLocked in ActivateItem. EquipAccept reads this flag, not m_isLocked,
	/// to refuse equipping.
	/// </summary>
	private bool m_EquipmentLock;

	private void AdjustBtnEnableState()
	{
		// Invoke looks the method up by its name string, so renaming LockBtn breaks this call
		// without a compile error. The 0.1 s delay runs on scaled time.
		Invoke("LockBtn", 0.1f);
		Debug.Log("AdjustBtnEnableState");
	}

	private void LockBtn()
	{
		// Disables only the button of the current category so it can't be picked again. An empty
		// category matches no case and changes nothing.
		switch (m_CurrentActive)
		{
		case "Accessory":
			oAccessoryEquip.isEnabled = false;
			break;
		case "Wand":
			oWandEquip.isEnabled = false;
			break;
		case "Princess":
			oPrincessEquip.isEnabled = false;
			break;
		}
	}

	public void OnClick_Back()
	{
		// Checks run in a fixed order: locked, then unpaid, then affordability. For example, with
		// a price of 300 and 200 gold, CantAfford opens and the screen stays.
		if (m_isLocked)
		{
			LockedMessage();
			return;
		}
		if (m_BuyPrice != 0)
		{
			if (m_BuyPrice > Singleton<EquipmentManager>.Instance.Gold)
			{
				CantAfford();
				return;
			}
			// OK runs AcceptPurchaseBack, which pays and leaves. No runs the empty
			// ReplacePurchase, so the player stays here with the tier still unbought.
			TwoButtonPopup twoButtonPopup = NeedToPurchase();
			twoButtonPopup.callback_1 = AcceptPurchaseBack;
			twoButtonPopup.callback_2 = ReplacePurchase;
			return;
		}
		// With m_BuyPrice at 0 the browsed tier is owned, so this equips it without sound and no
		// gold moves.
		EquipAccept(false);
		// oNextScreen must be set before the fade-out, because OnFadeOutComplete pushes it.
		oNextScreen = WindowID.ID.MainMenu;
		m_SM.SetState(StateMachine.State.FadeOut);
		// The same target value Start and the accessory and princess selections use.
		m_PlayerMenu.m_MecanimPrincess.SetTarget(1863214731);
	}

	/// <summary>
	/// Gold was already checked against the price before the confirm popup opened, so EquipAccept
	/// normally takes the gold here before the fade to the main menu.
	/// </summary>
	private void AcceptPurchaseBack()
	{
		EquipAccept(false);
		oNextScreen = WindowID.ID.MainMenu;
		m_SM.SetState(StateMachine.State.FadeOut);
		m_PlayerMenu.m_MecanimPrincess.SetTarget(1863214731);
	}

	/// <summary>
	/// Same as AcceptPurchaseBack, but leads to the level selector.
	/// </summary>
	private void AcceptPurchaseNext()
	{
		EquipAccept(false);
		oNextScreen = WindowID.ID.LevelSelector;
		m_SM.SetState(StateMachine.State.FadeOut);
		m_PlayerMenu.m_MecanimPrincess.SetTarget(1863214731);
	}

	private void ReplacePurchase()
	{
	}

	private void LockedMessage()
	{
		// Pushes the popup on the "Popups" layer and fetches it by the returned ID to fill in
		// localized text. AdjustBtnEnableState runs when it ends.
		uint popupID = Singleton<WindowsManager>.Instance.PushWindow(WindowID.ID.OneButtonPopup, 0, null, "Popups");
		OneButtonPopup oneButtonPopup = Singleton<WindowsManager>.Instance.GetWindow(popupID) as OneButtonPopup;
		oneButtonPopup.SetInfoPopup(Singleton<LocalizationManager>.Instance.GetString("equipment_warning_title"), Singleton<LocalizationManager>.Instance.GetString("equipment_warning_locked"), " ");
		oneButtonPopup.callbackEnd = AdjustBtnEnableState;
	}

	private void CantAfford()
	{
		// Same popup pattern as LockedMessage, with the not-enough-gold text.
		uint popupID = Singleton<WindowsManager>.Instance.PushWindow(WindowID.ID.OneButtonPopup, 0, null, "Popups");
		OneButtonPopup oneButtonPopup = Singleton<WindowsManager>.Instance.GetWindow(popupID) as OneButtonPopup;
		oneButtonPopup.SetInfoPopup(Singleton<LocalizationManager>.Instance.GetString("equipment_warning_title"), Singleton<LocalizationManager>.Instance.GetString("equipment_warning_toomuch"), " ");
		oneButtonPopup.callbackEnd = AdjustBtnEnableState;
	}

	private TwoButtonPopup NeedToPurchase()
	{
		// Two-button version of the same pattern. It returns the popup so each caller can attach
		// its own OK action for its destination.
		uint popupID = Singleton<WindowsManager>.Instance.PushWindow(WindowID.ID.TwoButtonPopup, 0, null, "Popups");
		TwoButtonPopup twoButtonPopup = Singleton<WindowsManager>.Instance.GetWindow(popupID) as TwoButtonPopup;
		twoButtonPopup.SetInfoPopup(Singleton<LocalizationManager>.Instance.GetString("equipment_warning_title"), Singleton<LocalizationManager>.Instance.GetString("equipment_warning_payfor"), Singleton<LocalizationManager>.Instance.GetString("equipment_warning_btn_ok"), Singleton<LocalizationManager>.Instance.GetString("equipment_warning_btn_no"));
		twoButtonPopup.callbackEnd = AdjustBtnEnableState;
		return twoButtonPopup;
	}

	public void OnClick_Next()
	{
		// Same gate as OnClick_Back. Only the destination differs.
		if (m_isLocked)
		{
			LockedMessage();
			return;
		}
		if (m_BuyPrice != 0)
		{
			if (m_BuyPrice > Singleton<EquipmentManager>.Instance.Gold)
			{
				CantAfford();
				return;
			}
			TwoButtonPopup twoButtonPopup = NeedToPurchase();
			twoButtonPopup.callback_1 = AcceptPurchaseNext;
			twoButtonPopup.callback_2 = ReplacePurchase;
			return;
		}
		EquipAccept(false);
		oNextScreen = WindowID.ID.LevelSelector;
		m_SM.SetState(StateMachine.State.FadeOut);
		m_PlayerMenu.m_MecanimPrincess.SetTarget(1863214731);
	}

	public void OnFadeOutComplete()
	{
		// Removes this window by its own ID before pushing the next one.
		Singleton<WindowsManager>.Instance.RemoveWindow(m_WindowID);
		// None means no follow-up window; only this window is removed.
		if (oNextScreen != WindowID.ID.None)
		{
			Singleton<WindowsManager>.Instance.PushWindow(oNextScreen, 0, null, "Windows");
		}
	}

	public void OnFadeInComplete()
	{
		// Returns the state machine to Update once the screen has faded in.
		m_SM.SetState(StateMachine.State.Update);
	}

	protected override void Start()
	{
		base.Start();
		// m_ParseActive is still 0 here, so Prev is hidden and Next is shown.
		ActivateEquipNavig(false);
		SetEquipValue();
		// Resets the time scale to 1. Invoke delays use scaled time and would never fire at a time
		// scale of 0.
		Time.timeScale = 1f;
		m_PlayerMenu.m_MecanimPrincess.m_Anim.SetBool("bMenuIdle", true);
		m_PlayerMenu.m_MecanimPrincess.m_Anim.SetBool("bIdle", false);
		m_PlayerMenu.m_MecanimPrincess.SetTarget(1863214731);
		// m_CurrentActive is still empty, so EquipPrincess skips its equip-and-leave step and just
		// opens the princess category on its equipped tier.
		EquipPrincess();
		// Forces the accept button hidden and disabled, whatever EquipPrincess's ActivateItem call
		// left it as.
		oAcceptBtn.gameObject.SetActive(false);
		oAcceptLabel.text = Singleton<LocalizationManager>.Instance.GetString("equipment_screen_equip");
		oAcceptBtn.isEnabled = false;
		oAcceptBtn.GetComponent<UISprite>().spriteName = "btnText_DISABLE";
		SetPrincessBG(Singleton<EquipmentManager>.Instance.m_Equip_Princess);
		Singleton<FlurryManager>.Instance.LogEvent(Singleton<FlurryManager>.Instance.s_SHOP_VISIT);
	}

	private void SetPrincessBG(int i_Princess)
	{
		// Indices other than 0..3 leave the sprite unchanged.
		switch (i_Princess)
		{
		case 0:
			oPopupSprite.spriteName = oSprite_1;
			break;
		case 1:
			oPopupSprite.spriteName = oSprite_2;
			break;
		case 2:
			oPopupSprite.spriteName = oSprite_3;
			break;
		case 3:
			oPopupSprite.spriteName = oSprite_4;
			break;
		}
	}

	protected override void StateIdle_Enter()
	{
		base.StateIdle_Enter();
		// The accept button is disabled both now and again 0.2 s later through DeactivateBtn, also
		// called by name.
		Invoke("DeactivateBtn", 0.2f);
		oAcceptBtn.isEnabled = false;
		oAcceptBtn.GetComponent<UISprite>().spriteName = "btnText_DISABLE";
	}

	private void DeactivateBtn()
	{
		oAcceptBtn.isEnabled = false;
	}

	public void EquipAccessory()
	{
		// When leaving another category, an unpaid browse is dropped first. For example, with wand
		// 1 equipped and wand 2 browsed at a nonzero price, the price becomes 0 and the index goes
		// back to 1. Then EquipAccept re-equips wand 1 for free.
		if (m_CurrentActive != string.Empty)
		{
			if (m_BuyPrice != 0)
			{
				m_BuyPrice = 0;
				switch (m_CurrentActive)
				{
				case "Accessory":
					m_ParseActive = Singleton<EquipmentManager>.Instance.m_Equip_Accessory;
					break;
				case "Wand":
					m_ParseActive = Singleton<EquipmentManager>.Instance.m_Equip_Wand;
					break;
				case "Princess":
					m_ParseActive = Singleton<EquipmentManager>.Instance.m_Equip_Princess;
					break;
				}
			}
			// If the browsed tier was owned it gets equipped here. A locked tier is refused with
			// the locked sound.
			EquipAccept(false);
		}
		// Plays the OUT animation on the button of the category being left.
		if (m_CurrentActive == "Accessory")
		{
			oAccessoryBtnAnim.Play("animBtnEquipOUT");
			oAccessoryEquip.GetComponent<UISprite>().spriteName = "btnShield_NORMAL";
		}
		else if (m_CurrentActive == "Wand")
		{
			oWandBtnAnim.Play("animBtnEquipOUT");
			oWandEquip.GetComponent<UISprite>().spriteName = "btnShield_NORMAL";
		}
		else if (m_CurrentActive == "Princess")
		{
			oPrincessBtnAnim.Play("animBtnEquipOUT");
			oPrincessEquip.GetComponent<UISprite>().spriteName = "btnShield_NORMAL";
		}
		Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_cust_armor);
		m_PlayerMenu.m_MecanimPrincess.SetTarget(1863214731);
		// Starts browsing at the tier already equipped in this category. This must come before
		// ActivateEquipNavig, which sets the arrows from it.
		m_ParseActive = Singleton<EquipmentManager>.Instance.m_Equip_Accessory;
		ActivateEquipNavig(true);
		// Passes true so the gold and stars are refreshed while the arrows just set stay as they
		// are.
		if (m_CurrentActive != string.Empty)
		{
			DisableActive(true);
		}
		m_CurrentActive = "Accessory";
		// Only the chosen category's button is disabled. The other two are re-enabled.
		oAccessoryEquip.isEnabled = false;
		oAccessoryBtnAnim.Play("animBtnEquipIN");
		oAccessoryEquip.GetComponent<UISprite>().spriteName = "btnShield_ACTIVE";
		oWandEquip.isEnabled = true;
		oPrincessEquip.isEnabled = true;
		// True refreshes the whole visual to the equipped set instead of previewing one slot.
		ActivateItem(true);
	}

	private void PurchaseEquipAccessory()
	{
		// On success EquipAccept sets m_BuyPrice to 0, so EquipAccessory's drop-the-purchase step
		// is skipped.
		EquipAccept(false);
		EquipAccessory();
	}

	public void EquipWand()
	{
		// Same flow as EquipAccessory, using the wand index, the wand sound and its own target
		// value.
		if (m_CurrentActive != string.Empty)
		{
			if (m_BuyPrice != 0)
			{
				m_BuyPrice = 0;
				switch (m_CurrentActive)
				{
				case "Accessory":
					m_ParseActive = Singleton<EquipmentManager>.Instance.m_Equip_Accessory;
					break;
				case "Wand":
					m_ParseActive = Singleton<EquipmentManager>.Instance.m_Equip_Wand;
					break;
				case "Princess":
					m_ParseActive = Singleton<EquipmentManager>.Instance.m_Equip_Princess;
					break;
				}
			}
			EquipAccept(false);
		}
		if (m_CurrentActive == "Accessory")
		{
			oAccessoryBtnAnim.Play("animBtnEquipOUT");
			oAccessoryEquip.GetComponent<UISprite>().spriteName = "btnShield_NORMAL";
		}
		else if (m_CurrentActive == "Wand")
		{
			oWandBtnAnim.Play("animBtnEquipOUT");
			oWandEquip.GetComponent<UISprite>().spriteName = "btnShield_NORMAL";
		}
		else if (m_CurrentActive == "Princess")
		{
			oPrincessBtnAnim.Play("animBtnEquipOUT");
			oPrincessEquip.GetComponent<UISprite>().spriteName = "btnShield_NORMAL";
		}
		Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_cust_sword);
		// The only selection that passes this different target value.
		m_PlayerMenu.m_MecanimPrincess.SetTarget(-493901475);
		m_ParseActive = Singleton<EquipmentManager>.Instance.m_Equip_Wand;
		ActivateEquipNavig(true);
		if (m_CurrentActive != string.Empty)
		{
			DisableActive(true);
		}
		m_CurrentActive = "Wand";
		oAccessoryEquip.isEnabled = true;
		oWandEquip.isEnabled = false;
		oWandBtnAnim.Play("animBtnEquipIN");
		oWandEquip.GetComponent<UISprite>().spriteName = "btnShield_ACTIVE";
		oPrincessEquip.isEnabled = true;
		ActivateItem(true);
	}

	private void PurchaseEquipWand()
	{
		// Same order as PurchaseEquipAccessory, for the wand category.
		EquipAccept(false);
		EquipWand();
	}

	public void EquipPrincess()
	{
		// Same flow as EquipAccessory, using the princess index and sound.
		if (m_CurrentActive != string.Empty)
		{
			if (m_BuyPrice != 0)
			{
				m_BuyPrice = 0;
				switch (m_CurrentActive)
				{
				case "Accessory":
					m_ParseActive = Singleton<EquipmentManager>.Instance.m_Equip_Accessory;
					break;
				case "Wand":
					m_ParseActive = Singleton<EquipmentManager>.Instance.m_Equip_Wand;
					break;
				case "Princess":
					m_ParseActive = Singleton<EquipmentManager>.Instance.m_Equip_Princess;
					break;
				}
			}
			EquipAccept(false);
		}
		if (m_CurrentActive == "Accessory")
		{
			oAccessoryBtnAnim.Play("animBtnEquipOUT");
			oAccessoryEquip.GetComponent<UISprite>().spriteName = "btnShield_NORMAL";
		}
		else if (m_CurrentActive == "Wand")
		{
			oWandBtnAnim.Play("animBtnEquipOUT");
			oWandEquip.GetComponent<UISprite>().spriteName = "btnShield_NORMAL";
		}
		else if (m_CurrentActive == "Princess")
		{
			oPrincessBtnAnim.Play("animBtnEquipOUT");
			oPrincessEquip.GetComponent<UISprite>().spriteName = "btnShield_NORMAL";
		}
		Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.pr_pmp_laugh);
		m_PlayerMenu.m_MecanimPrincess.SetTarget(1863214731);
		m_ParseActive = Singleton<EquipmentManager>.Instance.m_Equip_Princess;
		ActivateEquipNavig(true);
		if (m_CurrentActive != string.Empty)
		{
			DisableActive(true);
		}
		m_CurrentActive = "Princess";
		oAccessoryEquip.isEnabled = true;
		oWandEquip.isEnabled = true;
		oPrincessEquip.isEnabled = false;
		oPrincessBtnAnim.Play("animBtnEquipIN");
		oPrincessEquip.GetComponent<UISprite>().spriteName = "btnShield_ACTIVE";
		ActivateItem(true);
	}

	private void PurchaseEquipPrincess()
	{
		// Same order as PurchaseEquipAccessory, for the princess category.
		EquipAccept(false);
		EquipPrincess();
	}

	public void EquipNext()
	{
		// Relies on Next being hidden at 3 to stay in range. For example, going from 2 to 3 hides
		// Next, and Prev always shows because the index is now at least 1.
		m_ParseActive++;
		if (m_ParseActive == 3)
		{
			oNextEquip.isEnabled = false;
			oNextEquip.gameObject.SetActive(false);
		}
		else
		{
			oNextEquip.isEnabled = true;
			oNextEquip.gameObject.SetActive(true);
		}
		oPrevEquip.isEnabled = true;
		oPrevEquip.gameObject.SetActive(true);
		// Previews the new tier and recomputes its price, lock and stat indicators.
		ActivateItem(false);
		// Plays the category's sound, the same sound used when the category is selected.
		switch (m_CurrentActive)
		{
		case "Accessory":
			Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_cust_armor);
			break;
		case "Wand":
			Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_cust_sword);
			break;
		case "Princess":
			Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.pr_pmp_laugh);
			break;
		}
	}

	public void EquipPrev()
	{
		// Mirror of EquipNext. For example, going from 1 to 0 hides Prev, and Next always shows
		// because the index is now at most 2.
		m_ParseActive--;
		if (m_ParseActive == 0)
		{
			oPrevEquip.isEnabled = false;
			oPrevEquip.gameObject.SetActive(false);
		}
		else
		{
			oPrevEquip.isEnabled = true;
			oPrevEquip.gameObject.SetActive(true);
		}
		oNextEquip.isEnabled = true;
		oNextEquip.gameObject.SetActive(true);
		ActivateItem(false);
		switch (m_CurrentActive)
		{
		case "Accessory":
			Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_cust_armor);
			break;
		case "Wand":
			Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_cust_sword);
			break;
		case "Princess":
			Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.pr_pmp_laugh);
			break;
		}
	}

	private void ActivateItem(bool i_UpdateVisualToCurrent = false)
	{
		if (i_UpdateVisualToCurrent)
		{
			// UpdateVisual takes the accessory, princess and wand slots in that order. Here all
			// three get -1.
			m_PlayerMenu.UpdateVisual(-1, -1, -1);
		}
		switch (m_CurrentActive)
		{
		case "Wand":
			// Wand tiers light MP stars equal to the index: index 2 shows two stars.
			switch (m_ParseActive)
			{
			case 0:
				oMpStar_1.SetActive(false);
				oMpStar_2.SetActive(false);
				oMpStar_3.SetActive(false);
				break;
			case 1:
				oMpStar_1.SetActive(true);
				oMpStar_2.SetActive(false);
				oMpStar_3.SetActive(false);
				break;
			case 2:
				oMpStar_1.SetActive(true);
				oMpStar_2.SetActive(true);
				oMpStar_3.SetActive(false);
				break;
			case 3:
				oMpStar_1.SetActive(true);
				oMpStar_2.SetActive(true);
				oMpStar_3.SetActive(true);
				break;
			}
			if (!i_UpdateVisualToCurrent)
			{
				// Previews only the wand slot with the browsed index.
				m_PlayerMenu.UpdateVisual(-1, -1, m_ParseActive);
			}
			break;
		case "Accessory":
			// Accessory tiers light the cast stars the same way.
			switch (m_ParseActive)
			{
			case 0:
				oCastStar_1.SetActive(false);
				oCastStar_2.SetActive(false);
				oCastStar_3.SetActive(false);
				break;
			case 1:
				oCastStar_1.SetActive(true);
				oCastStar_2.SetActive(false);
				oCastStar_3.SetActive(false);
				break;
			case 2:
				oCastStar_1.SetActive(true);
				oCastStar_2.SetActive(true);
				oCastStar_3.SetActive(false);
				break;
			case 3:
				oCastStar_1.SetActive(true);
				oCastStar_2.SetActive(true);
				oCastStar_3.SetActive(true);
				break;
			}
			if (!i_UpdateVisualToCurrent)
			{
				m_PlayerMenu.UpdateVisual(m_ParseActive, -1, -1);
			}
			break;
		case "Princess":
			if (!i_UpdateVisualToCurrent)
			{
				m_PlayerMenu.UpdateVisual(-1, m_ParseActive, -1);
			}
			// The princess has no stars. Its preview changes the background sprite instead.
			SetPrincessBG(m_ParseActive);
			break;
		}
		// Cleared before recomputing, so a tier that is neither locked nor for sale leaves both at
		// their defaults.
		m_isLocked = false;
		m_BuyPrice = 0;
		switch (m_CurrentActive)
		{
		case "Accessory":
			if (Singleton<EquipmentManager>.Instance.IsUnlock(EquipmentManager.equipmentType.Accessory, m_ParseActive))
			{
				if (!Singleton<EquipmentManager>.Instance.IsPurchase(EquipmentManager.equipmentType.Accessory, m_ParseActive))
				{
					// For example, if tier 2 is unlocked and unbought and mPriceAccessory[2] is
					// 150, m_BuyPrice becomes 150.
					m_BuyPrice = Singleton<EquipmentManager>.Instance.mPriceAccessory[m_ParseActive];
				}
			}
			else
			{
				m_isLocked = true;
			}
			break;
		case "Wand":
			if (Singleton<EquipmentManager>.Instance.IsUnlock(EquipmentManager.equipmentType.Wand, m_ParseActive))
			{
				if (!Singleton<EquipmentManager>.Instance.IsPurchase(EquipmentManager.equipmentType.Wand, m_ParseActive))
				{
					m_BuyPrice = Singleton<EquipmentManager>.Instance.mPriceWand[m_ParseActive];
				}
			}
			else
			{
				m_isLocked = true;
			}
			break;
		case "Princess":
			if (Singleton<EquipmentManager>.Instance.IsUnlock(EquipmentManager.equipmentType.Princess, m_ParseActive))
			{
				if (!Singleton<EquipmentManager>.Instance.IsPurchase(EquipmentManager.equipmentType.Princess, m_ParseActive))
				{
					m_BuyPrice = Singleton<EquipmentManager>.Instance.mPricePrincess[m_ParseActive];
				}
			}
			else
			{
				m_isLocked = true;
			}
			break;
		}
		m_EquipmentLock = false;
		// Three outcomes: locked shows a disabled button with the lock text; owned (price 0) hides
		// the button; for sale shows an enabled button labelled with the price.
		if (m_isLocked)
		{
			oAcceptBtn.gameObject.SetActive(true);
			oAcceptLabel.text = Singleton<LocalizationManager>.Instance.GetString("equipment_screen_lock");
			oAcceptBtn.isEnabled = false;
			oAcceptBtn.GetComponent<UISprite>().spriteName = "btnText_DISABLE";
			m_EquipmentLock = true;
		}
		else
		{
			oAcceptBtn.isEnabled = true;
			if (m_BuyPrice == 0)
			{
				oAcceptBtn.gameObject.SetActive(false);
				oAcceptLabel.text = Singleton<LocalizationManager>.Instance.GetString("equipment_screen_equip");
				oAcceptBtn.isEnabled = false;
				oAcceptBtn.GetComponent<UISprite>().spriteName = "btnText_DISABLE";
			}
			else
			{
				oAcceptBtn.gameObject.SetActive(true);
				oAcceptLabel.text = m_BuyPrice.ToString();
				oAcceptBtn.isEnabled = true;
				oAcceptBtn.GetComponent<UISprite>().spriteName = "btnText_NORMAL";
			}
		}
		// Runs last so the stat comparison uses the index just set.
		SetStatsModifier();
	}

	public void EquipAcceptBtn()
	{
		// Button handler. It keeps the category sound on.
		EquipAccept();
	}

	public void EquipAccept(bool bPlaySound = true)
	{
		// Refuses when the tier is locked or the price exceeds the gold. For owned tiers the price
		// is 0, so only the lock can block.
		if (!m_EquipmentLock && m_BuyPrice <= Singleton<EquipmentManager>.Instance.Gold)
		{
			// Subtracting 0 for an owned tier leaves the gold unchanged.
			Singleton<EquipmentManager>.Instance.Gold -= m_BuyPrice;
			if (m_BuyPrice > 0)
			{
				Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_purchase);
				PurchaseFx.Play();
				switch (m_CurrentActive)
				{
				case "Accessory":
					// The event name is the prefix joined with the 1-based tier: index 0 gives the
					// suffix 1.
					Singleton<FlurryManager>.Instance.LogEvent(Singleton<FlurryManager>.Instance.s_PURCHASE_ACCESSORY + (m_ParseActive + 1));
					break;
				case "Wand":
					Singleton<FlurryManager>.Instance.LogEvent(Singleton<FlurryManager>.Instance.s_PURCHASE_WAND + (m_ParseActive + 1));
					break;
				case "Princess":
					Singleton<FlurryManager>.Instance.LogEvent(Singleton<FlurryManager>.Instance.s_PURCHASE_PRINCESS + (m_ParseActive + 1));
					break;
				}
			}
			// Zeroed so that leaving or pressing again does not charge a second time.
			m_BuyPrice = 0;
			switch (m_CurrentActive)
			{
			case "Accessory":
				Singleton<EquipmentManager>.Instance.DoEquip(EquipmentManager.equipmentType.Accessory, m_ParseActive);
				if (bPlaySound)
				{
					Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_cust_armor);
				}
				break;
			case "Wand":
				Singleton<EquipmentManager>.Instance.DoEquip(EquipmentManager.equipmentType.Wand, m_ParseActive);
				if (bPlaySound)
				{
					Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_cust_sword);
				}
				break;
			case "Princess":
				Singleton<EquipmentManager>.Instance.DoEquip(EquipmentManager.equipmentType.Princess, m_ParseActive);
				if (bPlaySound)
				{
					Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.pr_pmp_laugh);
				}
				break;
			}
			// Keeps the button from being pressed again before the delayed refresh.
			oAcceptBtn.isEnabled = false;
			// After 0.5 s the gold label and stars are refreshed from the equipped items and the
			// accept button is hidden; the arrows stay for browsing on.
			Invoke("DisableLater", 0.5f);
			SetStatsModifier();
			// Saves after the gold change and the equip.
			Singleton<SaveGameManager>.Instance.SaveAllSaveGame();
		}
		else
		{
			Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.UI_pmk_cust_locked);
		}
	}

	private void DisableLater()
	{
		// False also resets the accept button and arrows through ActivateEquipNavig.
		DisableActive(false);
	}

	private void DisableActive(bool bStillParse)
	{
		// Gold and stars always come from the equipped tiers, not the browsed one.
		SetEquipValue();
		if (!bStillParse)
		{
			ActivateEquipNavig(false);
		}
	}

	private void ActivateEquipNavig(bool bActive)
	{
		Debug.Log("m_ParseActive : " + m_ParseActive);
		// Always hides and disables the accept button with the equip text. ActivateItem shows it
		// again when needed.
		oAcceptBtn.gameObject.SetActive(false);
		oAcceptLabel.text = Singleton<LocalizationManager>.Instance.GetString("equipment_screen_equip");
		oAcceptBtn.isEnabled = false;
		oAcceptBtn.GetComponent<UISprite>().spriteName = "btnText_DISABLE";
		// Arrows follow m_ParseActive: index 0 hides Prev, index 3 hides Next, and 1 or 2 show
		// both.
		if (m_ParseActive == 0)
		{
			oPrevEquip.isEnabled = false;
			oPrevEquip.gameObject.SetActive(false);
		}
		else
		{
			oPrevEquip.isEnabled = true;
			oPrevEquip.gameObject.SetActive(true);
		}
		if (m_ParseActive == 3)
		{
			oNextEquip.isEnabled = false;
			oNextEquip.gameObject.SetActive(false);
		}
		else
		{
			oNextEquip.isEnabled = true;
			oNextEquip.gameObject.SetActive(true);
		}
	}

	private void SetEquipValue()
	{
		oGoldLabel.text = Singleton<EquipmentManager>.Instance.Gold.ToString();
		// Values outside 0..3 leave the stars as they were.
		switch (Singleton<EquipmentManager>.Instance.m_Equip_Wand)
		{
		case 0:
			oMpStar_1.SetActive(false);
			oMpStar_2.SetActive(false);
			oMpStar_3.SetActive(false);
			break;
		case 1:
			oMpStar_1.SetActive(true);
			oMpStar_2.SetActive(false);
			oMpStar_3.SetActive(false);
			break;
		case 2:
			oMpStar_1.SetActive(true);
			oMpStar_2.SetActive(true);
			oMpStar_3.SetActive(false);
			break;
		case 3:
			oMpStar_1.SetActive(true);
			oMpStar_2.SetActive(true);
			oMpStar_3.SetActive(true);
			break;
		}
		switch (Singleton<EquipmentManager>.Instance.m_Equip_Accessory)
		{
		case 0:
			oCastStar_1.SetActive(false);
			oCastStar_2.SetActive(false);
			oCastStar_3.SetActive(false);
			break;
		case 1:
			oCastStar_1.SetActive(true);
			oCastStar_2.SetActive(false);
			oCastStar_3.SetActive(false);
			break;
		case 2:
			oCastStar_1.SetActive(true);
			oCastStar_2.SetActive(true);
			oCastStar_3.SetActive(false);
			break;
		case 3:
			oCastStar_1.SetActive(true);
			oCastStar_2.SetActive(true);
			oCastStar_3.SetActive(true);
			break;
		}
	}

	private void SetStatsModifier()
	{
		// The -1 and 0 starting values mean that for the princess or an empty category no sign is
		// written and every indicator stays hidden.
		float browsedValue = -1f;
		float equippedValue = 0f;
		UILabel signLabel = null;
		m_StatModif_MP_1.SetActive(false);
		m_StatModif_MP_2.SetActive(false);
		m_StatModif_MP_3.SetActive(false);
		m_StatModif_Cast_1.SetActive(false);
		m_StatModif_Cast_2.SetActive(false);
		m_StatModif_Cast_3.SetActive(false);
		// The distance between the browsed and equipped tiers picks which indicator shows. A gap
		// of 0 or 1 shares the first one.
		int indexGap = 0;
		switch (m_CurrentActive)
		{
		case "Wand":
			indexGap = Mathf.Abs(m_ParseActive - Singleton<EquipmentManager>.Instance.m_Equip_Wand);
			break;
		case "Accessory":
			indexGap = Mathf.Abs(m_ParseActive - Singleton<EquipmentManager>.Instance.m_Equip_Accessory);
			break;
		}
		switch (m_CurrentActive)
		{
		case "Wand":
			switch (indexGap)
			{
			case 0:
			case 1:
				m_StatModif_MP_1.SetActive(true);
				signLabel = m_LabelStat_MP_1;
				break;
			case 2:
				m_StatModif_MP_2.SetActive(true);
				signLabel = m_LabelStat_MP_2;
				break;
			case 3:
				m_StatModif_MP_3.SetActive(true);
				signLabel = m_LabelStat_MP_3;
				break;
			}
			// For example, with wand 1 equipped and wand 3 browsed, the gap is 2 and MP_2 shows.
			// If mValueWand[3] exceeds mValueWand[1] its sign is "+".
			equippedValue = Singleton<EquipmentManager>.Instance.mValueWand[Singleton<EquipmentManager>.Instance.m_Equip_Wand];
			browsedValue = Singleton<EquipmentManager>.Instance.mValueWand[m_ParseActive];
			break;
		case "Accessory":
			switch (indexGap)
			{
			case 0:
			case 1:
				m_StatModif_Cast_1.SetActive(true);
				signLabel = m_LabelStat_Cast_1;
				break;
			case 2:
				m_StatModif_Cast_2.SetActive(true);
				signLabel = m_LabelStat_Cast_2;
				break;
			case 3:
				m_StatModif_Cast_3.SetActive(true);
				signLabel = m_LabelStat_Cast_3;
				break;
			}
			equippedValue = Singleton<EquipmentManager>.Instance.mValueAccessory[Singleton<EquipmentManager>.Instance.m_Equip_Accessory];
			browsedValue = Singleton<EquipmentManager>.Instance.mValueAccessory[m_ParseActive];
			break;
		}
		if (browsedValue != -1f)
		{
			string sign = "+";
			// An equal or higher browsed value gets "+". Only a strictly lower one gets "-".
			if (browsedValue < equippedValue)
			{
				sign = "-";
			}
			signLabel.text = sign;
		}
		// An equal stat hides every indicator, which also covers browsing the equipped tier
		// itself.
		if (browsedValue == equippedValue)
		{
			m_StatModif_MP_1.SetActive(false);
			m_StatModif_MP_2.SetActive(false);
			m_StatModif_MP_3.SetActive(false);
			m_StatModif_Cast_1.SetActive(false);
			m_StatModif_Cast_2.SetActive(false);
			m_StatModif_Cast_3.SetActive(false);
		}
	}
}
