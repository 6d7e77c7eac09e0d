/*
 * Provides a settings dialog with no icon and a localized background, containing sound and music
 * on/off buttons and a small player-number label. Each DoUpdate copies the sound manager's current
 * flags onto both buttons, so the buttons always show the manager's state. A click writes the
 * clicked button's new Checked value back to the matching flag. Each time the dialog is about to
 * show, the label is refreshed with the current player number.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.Localization;
using LionOfNemea.Core.Logic;
using LionOfNemea.Core.UI2;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.UI.Menu
{
	internal class MenuDialogSettings : MenuDialog
	{
		private MenuCheckButton btnSound = null;
		private MenuCheckButton btnMusic = null;
        private SimpleText lblNo = null;
		
		public MenuDialogSettings(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			dlgIcon.IconType = MenuDialogIconType.icoNone;

			// The texture name is set here so that the base DoLoadContent can load it and take its
			// size.
			textureName = MultiLanguageSupport.FormatLocalizedTexture("Menu", "dlgbox_settings");
			Caption = "";
			btnSound = CreateCheckButton(new Vector2(301, 107));
			btnMusic = CreateCheckButton(new Vector2(301, 198));
            lblNo = CreateLabel(new Vector2(410, 268), "");
            // The label text is drawn at half scale.
            lblNo.TextScale = 0.5f;
            
			btnSound.OnClick += new EventHandler(DoButtonClick);
			btnMusic.OnClick += new EventHandler(DoButtonClick);
		}
		
        protected SimpleText CreateLabel(Vector2 topLeft, string caption)
		{
			SimpleText result = new SimpleText(manager, this);
			result.FontName = "Menu/fontMenu";
            result.Spacing = 1.0f;
			result.Text = caption;
			result.TextColor = Color.White;
			result.TopLeft = topLeft;

			return result;
		}

        protected MenuCheckButton CreateCheckButton(Vector2 topLeft)
		{
			MenuCheckButton result = new MenuCheckButton(manager, this, "Menu/chkBtnMenu");
			result.CaptionChecked = MultiLanguageSupport.GetLocalizedString("menu_on");
            result.CaptionUnChecked = MultiLanguageSupport.GetLocalizedString("menu_off");
            result.TopLeft = topLeft;

			return result;
		}

		protected override bool DoBeforeShow()
		{
            // The label is rebuilt on every show, so it reflects the player number at the moment
            // the dialog opens.
            lblNo.Text = "Player: "+ PlayerAccount.Instance.PlayerNo.ToString();

			return base.DoBeforeShow();
		}

		protected override void DoUpdate(GameTime gameTime)
		{
			// Both buttons are overwritten on every frame, so the sound manager, not the buttons,
			// holds the settings.
			btnMusic.Checked =  manager.SoundManager.MusicOn;
			btnSound.Checked = manager.SoundManager.SoundOn;

			base.DoUpdate(gameTime);
		}
		
		protected void DoButtonClick(object sender, EventArgs e)
		{
			// Sender is compared by reference with each button; the two checks are independent.
			if (sender == btnMusic)
			{
				manager.SoundManager.MusicOn = (sender as MenuCheckButton).Checked;

			}
			if (sender == btnSound)
			{
				manager.SoundManager.SoundOn = (sender as MenuCheckButton).Checked;

			}
		}
	}
}
