/*
 * Builds the sensor annotation block from its UXML template and defines no controls of its own.
 * Any controls it offers come from the base block elements queried after the template is attached.
 */
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.Blocks;
using UnityEngine.UIElements;
using Button = UnityEngine.UIElements.Button;

namespace WelveNia.Container.Blocks
{
    public class SensorBlockControl : BlockControl
    {
        public SensorBlockControl()
        {
            var uiElement = MelveNexLoader.Addressable<VisualTreeAsset>(
                "UXML_Templates/Containers/Annotations/annotation-block-sensor.uxml").Instantiate();

            hierarchy.Add(uiElement);

            // Must follow hierarchy.Add so the query can see the template's elements.
            QueryBaseBlockElements();
        }
        
        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<SensorBlockControl, UxmlTraits>
        {
        }

        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
            }
        }
    }
}
