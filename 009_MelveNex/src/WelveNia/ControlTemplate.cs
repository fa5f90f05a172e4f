/*
 * Builds a panel from the "simple-panel.uxml" template, loaded through MelveNexLoader.Addressable,
 * and makes it usable from UXML through the nested factory and traits. Children added later go
 * into the template's "panel-content" element, not the root.
 */
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

#pragma warning disable CS1591
namespace WelveNia
{
	public class ControlTemplate : WelveNixVisualElement
	{

		[Preserve]
		public new class UxmlFactory : UxmlFactory<ControlTemplate, ControlTemplate.UxmlTraits> { }


		[Preserve]
		public new class UxmlTraits : MelveNex.Core.GUI.WelveNia.WelveNixUxmlTraits
		{
			public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
			{
				base.Init(ve, bag, cc);
			}
		}
		/// <summary>
		/// Getter-only, so it is assigned once in the constructor. Unity routes Add and child
		/// queries on this element through it.
		/// </summary>
		public override VisualElement contentContainer { get; }
		public ControlTemplate()
		{
			var visualTree = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/simple-panel.uxml");
			var container = visualTree.Instantiate();
			// hierarchy.Add bypasses contentContainer, so the template tree becomes the element's
			// physical child before contentContainer is redirected into it.
			hierarchy.Add(container);
			contentContainer = container.Q<VisualElement>("panel-content");
		}
	}
}
#pragma warning restore CS1591
