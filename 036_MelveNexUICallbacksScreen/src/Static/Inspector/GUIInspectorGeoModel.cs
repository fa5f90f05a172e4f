/*
 * Hooks up the geomodel inspector. The save, compute and delete-point buttons call GeoModelingAPI
 * directly. The auto-compute switch is tied to a static InspectorControls property. The structural
 * features list shows StructuralElementsList through StructuralElementControl rows.
 */
using System;
using WelveNia.Advanced;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GeoModeling;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;
using MelveNex.AppState;
using MelveNex.API.Content.Allocation;
using MelveNex.Core.PrimalAppState;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.Callbacks.Screen.Static.Inspector
{
    public static class GUIInspectorGeoModel
    {
        static GUIInspectorGeoModel() { }

        public static void RegisterGeoModelInspectorCallbacks()
        {
            BindStructuralDataList();
            UIToolkitElements.SaveGeomodelButton.Button.clicked += GeoModelingAPI.PushModelStateToServer;
            UIToolkitElements.ComputeGeomodelButton.Button.clicked += async () =>
            {
                await GeoModelingAPI.ComputeGeomodel();
            };
            UIToolkitElements.DeleteInputPoint.Button.clicked += GeoModelingAPI.DeleteSelectedInputPoint;
            UIToolkitElements.AutoComputeSwitch.BindToStaticProperty(() => InspectorControls.SelectedGeoModelAutoComputeModel);
        }

        static void BindStructuralDataList()
        {
            VisualElement MakeItem() => new StructuralElementControl();

            var listView = UIToolkitElements.StructuralFeaturesListView;

            // On Quest the list's foldout starts collapsed.
            if (AppConfig.Platform == Platform.Quest)
            {
                listView.Q<Foldout>().value = false;
            }
            listView.itemsSource = GlobalUIToolKitList.StructuralElementsList;
            listView.bindItem = (e, i) =>
            {
                var listItem = (StructuralElementControl)e;

                // With no selected structural features the row is not bound, so a recycled row
                // keeps whatever it showed before.
                if (AppStateGeoModel.SelectedStructuralFeatures == null)
                {
                    return;
                }

                // Reads from itemsSource, which is StructuralElementsList, so index i refers to
                // the same entry in the shared list.
                var structuralElement = (StructuralElement)listView.itemsSource[i];
                listItem.Bind(structuralElement);
            };
            listView.makeItem = MakeItem;
        }
    }
}
