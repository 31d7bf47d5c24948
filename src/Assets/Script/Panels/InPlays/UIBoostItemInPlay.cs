/*
 * Shows one in-play boost icon for a single buff. Ready picks the icon from the buff type, sizes
 * it and subscribes to the buff's events. A power-skull buff gets a filled sprite whose fill
 * follows the buff's remaining rate. When the buff is removed, the item asks its parent view to
 * drop it.
 */
using UnityEngine;

public class UIBoostItemInPlay : MonoBehaviour {
	
	public UISprite spriteIcon;
	
	public UIBoostScrollViewInPlay parentView{ get; private set; }
	public Buff buff{ get; private set; }
	
	public void Ready(Buff thatBuff, UIBoostScrollViewInPlay thatParentView) {
		string spriteName = string.Empty;

		switch(thatBuff.e) {
		case HeroBuffTypes.eExHP:
			spriteName = "NewUI_Play_IconBoosts_Health";
			break;
		case HeroBuffTypes.eGear:
			spriteName = "NewUI_Play_IconBoosts_Armor";
			break;
		case HeroBuffTypes.eExMagazine:
			spriteName = "NewUI_Play_IconBoosts_Ammo";
			break;
		case HeroBuffTypes.ePowerSkull:
			spriteName = "NewUI_Icon_Item_DamageAmp";
			break;
		}
		
		// Sizing runs pixel-perfect with a free aspect first. The aspect is then locked to height,
		// so setting the height to 68 scales the width to keep the sprite's proportions.
		this.spriteIcon.type = UIBasicSprite.Type.Simple;
		this.spriteIcon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		this.spriteIcon.spriteName = spriteName;
		this.spriteIcon.MakePixelPerfect();
		this.spriteIcon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
		this.spriteIcon.height = 68;
		
		// Handlers are detached from any earlier buff, so an item reused for a replacement buff
		// stops reacting to the old one.
		if(null != buff) {
			buff.onChanged -= OnChangedBuff;
			buff.onReseted -= OnResetBuff;
			buff.onRemoved -= OnRemovedBuff;
		}
		this.buff = thatBuff;
		this.parentView = thatParentView;
		this.buff.onChanged += OnChangedBuff;
		this.buff.onReseted += OnResetBuff;
		this.buff.onRemoved += OnRemovedBuff;
		
		if(buff.e == HeroBuffTypes.ePowerSkull) {
			this.spriteIcon.type = UIBasicSprite.Type.Filled;
			this.spriteIcon.invert = true;
			this.spriteIcon.fillAmount = 1.0f;
		}
	}
	
	public void OnChangedBuff(Buff buff) {
		if(buff.e == HeroBuffTypes.ePowerSkull) {
			BuffPowerSkull skull = buff as BuffPowerSkull;
			this.spriteIcon.fillAmount = skull.leftRate;
		}
	}
	
	public void OnResetBuff(Buff buff) {

	}
	
	public void OnRemovedBuff(Buff buff) {
		this.parentView.RemoveBuff(this);
	}
}
