/*
 * Sets each matching device view model's OnLevel to the level the scene stores for that device,
 * converted to a percentage, or to 0 when the scene is turned off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Homeboy.Insteon.Models.Scenes;
using Homeboy.Shared.ViewModels;

namespace Homeboy.Shared.Helpers
{
    public class SceneHelper
    {
        public void UpdateSceneDeviceStatuses( SceneViewModel sceneViewModel,
        ObservableCollection<DeviceViewModel> deviceViewModelList, bool isOn) {
            if (sceneViewModel == null) {
                throw new ArgumentException("SceneViewModel is null.");
            }

            foreach (var sceneItem in new System.Collections.Generic.List<Insteon.Models.Scenes.SceneItem.SceneDeviceItem>(sceneViewModel.SceneItem.DeviceListItems)) {
                int onLevel = isOn ? sceneItem.OnLevel : 0;
                // Scales 0–255 to a percentage with integer division, which truncates: 255 gives
                // 100, and 128 gives 12800/255 = 50.
                int OnLevelInPercent = onLevel == 0 ? 0
                                : Convert.ToInt32(onLevel * 100 / 255);

                foreach (DeviceViewModel deviceViewModel in deviceViewModelList) {
                    // Matches the view model's string ID against DeviceID.ToString(); only the
                    // first matching view model is updated.
                    if (deviceViewModel.ID.Equals(sceneItem.DeviceID.ToString())) {
                        deviceViewModel.OnLevel = OnLevelInPercent;
                        break;
                    }
                }
            }// foreach
        }
    }
}
