/*
 * Editor menu for one level element. It has state and delete children plus a colour picker or an
 * add-macaron button depending on the element's type. Hovering marks the element selected. Holding
 * moves the menu to the pointer, and releasing after such a drag calls ClickBtMenu.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Display.Buttons
{
	public class ButtonElement : ButtonMenu
	{
		readonly ElementBase element;
		readonly ButtonValue<ElementBase.State> state;
        readonly Button deleteButton;

		bool drag = false;

		/// <summary>
		/// The menu label is taken from the element's m_NameElt.
		/// </summary>
		public ButtonElement(ref ElementBase element, Vector2 _pos, Vector2 _size) : base(element.m_NameElt, _pos, _size, new Button[]{ })
		{
			this.element = element;

			state = new ButtonValue<ElementBase.State>(element.GetState(), "State", Vector2.zero, Vector2.zero, true, false);
            deleteButton = new Button("Delete");
			AddButton(state);
			AddButton(deleteButton);

			if (this.element is ElementLength)
			{
				// Picking a colour sets the element's group to the chosen enum value, resets its
				// skin to black and deselects it.
				ButtonValue<ColorManager.ColorEnumHSV> BtColor = new ButtonValue<ColorManager.ColorEnumHSV>(ColorManager.m_Inst.GetColorEnumFromGroup(this.element.m_GroupID), "Color", Vector2.zero, Vector2.zero, true, false);
                AddButton(BtColor);
				BtColor.InputUp += () =>
				{
					this.element.SetGroupID((int)BtColor.GetValue());
					this.element.SetSkinColor(Color.black);
					this.element.m_IsSelected = false;
				};
			}


			if (this.element is ElementMacaron)
			{
				ButtonValue<ColorManager.ColorEnumHSV> BtColor = new ButtonValue<ColorManager.ColorEnumHSV>(ColorManager.m_Inst.GetColorEnumFromGroup(this.element.m_GroupID), "Color", Vector2.zero, Vector2.zero, true, false);
				BtColor.InputUp += () =>
				{
					this.element.SetGroupID((int)BtColor.GetValue());
					// Macarons take their skin from their own HSV colour at 0.8 instead of black.
					this.element.SetSkinColor(this.element.m_HSV.ComputeRGB(0.8f));
					this.element.m_IsSelected = false;
				};
                AddButton(BtColor);
			}

			if (this.element is ElementCargoLine)
			{
				Button BMacaron = new Button("Add Macaron", Vector2.zero, Vector2.zero);
				BMacaron.InputUp += () =>
				{
					// The new macaron is built on the cargo line's support and added to the level
					// graph.
					ElementMacaron eM = new ElementMacaron(((ElementCargoLine)this.element).GetLineSupport());
				    LevelController.instance.elementGraphManager.AddElt(eM);
					this.element.m_IsSelected = false;
				};
				AddButton(BMacaron);
			}

            // Deletion removes the element from the graph, then detaches this menu from its parent
            // menu and re-lays it out. An undo event is recorded only in that parented case;
            // otherwise the manager's queued removal is used.
            deleteButton.InputUp += () =>
			{
                LevelController.instance.elementGraphManager.RemoveElt(this.element, true);
				if (Root != null)
				{
					ButtonMenu root = (ButtonMenu)Root;
					((ButtonMenu)Root).RemoveButton(this);
					root.ComputeBtPos();
					if (LevelController.instance.undoManager != null)
						LevelController.instance.undoManager.AddNewEvent();
				}
				else
				{
					ButtonManager.Instance.RemoveButton(this);
				}
				DestroyBt();
			};
			state.InputUp += () =>
			{
				this.element.SetState(state.GetValue(), true);
				this.element.m_IsSelected = false;
			};
			// Input repeats while the button is held past releaseTime, so the menu tracks the
			// pointer's real position each frame.
			Input += () =>
			{
				drag = true;
                Position = ScreenManager.m_Inst.PixelToPctgScreen(LevelController.instance.mouseManager.m_CurrentEvt.m_RealPos);
			};
			OnInputEnter += () =>
			{
				this.element.m_IsSelected = true;
			};
			OnInputExit += () =>
			{
				this.element.m_IsSelected = false;
			};
			// The drag flag is reset on every release, so only a release that ends a drag reaches
			// ClickBtMenu here.
			InputUp += () =>
			{
				if (drag)
				{
					ClickBtMenu();
				}
				drag = false;
			};
		}
	}
}
