/*
 * Settings container for one device section, titled by a caption or by a localized name chosen
 * from the topic. Before a send it snapshots each model's raw bytes, so the values can be restored
 * afterwards or checked again once the transmission is done. Diagnostic groups skip all of these
 * steps. SetSettings creates or reuses a child group for each topic in MultiSettings, adds each
 * new child as a combo box item, and makes the chosen child current so later AddSetting calls go
 * to it.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZalriLia.App.Models;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.App.Views.CView.Settings.Controls;
using ZalriLia.Lib;

namespace ZalriLia.App.Models.Devices
{
 public class ID4SettingsGroup : AbSettingsContainer
 {
  private string _GroupName;

  public Color TilteSettingBackground => BusyIndicatorColor;

  public string GroupName
  {
   get => _GroupName;
   // Null becomes an empty string, and names are stored in upper case, so the title "Panel" reads
   // back as "PANEL".
   set => _GroupName = (value ?? "").ToUpper();
  }

  public void PrepareForSend()
  {
   if (IsDiagnostic) return;
   // Each call replaces the previous snapshot. Views without a model are skipped.
   previousValues = new Dictionary<IBaseInputModel, byte[]>();
   foreach (var view in Settings)
   {
    if (view.BaseModel != null)
    {
     previousValues.Add(view.BaseModel, view.BaseModel.DataType.Value);
    }
   }
  }

  /// <summary>
  /// Writes back the bytes captured by the last PrepareForSend. Before any PrepareForSend the
  /// dictionary is empty, so nothing happens.
  /// </summary>
  public void ResetToPreviousValues()
  {
   if(IsDiagnostic) return;
   foreach (var kp in previousValues)
   {
    kp.Key.DataType.SetValue(kp.Value, false);
   }
  }

  /// <summary>
  /// Asks each model in the snapshot to check its changes again.
  /// </summary>
  public void TransmissionDone()
  {
   if(IsDiagnostic) return;
   foreach (var kp in previousValues)
   {
    kp.Key.CheckChanges();
   }
  }

  public bool IsDiagnostic { get; private set; }

  

  public ID4SettingsGroup(ID4Device device, string groupName)
  {
   this.ID4Device = device;
   IsDiagnostic = false;
   GroupName = groupName;
   
  }

  public void RefreshRowBackgroundColor()
  {
   
  }
  
  private Dictionary<IBaseInputModel, byte[]> previousValues = new Dictionary<IBaseInputModel, byte[]>();

  public ID4SettingsGroup(ID4Device device, ZalriLia.Lib.EnumMqttDefaultTopics obj, string title = null) 
  {
   ID4Device = device;
   IsDiagnostic = false;
   // A null or empty title picks a localized name from the topic. Topics outside the ten listed
   // ones leave GroupName null, because the setter is never called.
   if (String.IsNullOrEmpty(title))
   {
    switch (obj)
    {
     case EnumMqttDefaultTopics.DeviceType:
      GroupName = AppResources.lblManufacturer;
      break;
     case EnumMqttDefaultTopics.BoardCalibration:
      GroupName = AppResources.lblRunTime;
      break;
     case EnumMqttDefaultTopics.DeviceCalibration:
      GroupName = AppResources.lblUser;
      break;
     case EnumMqttDefaultTopics.ManufacturerCalibration:
      GroupName = AppResources.lblAdvanced;
      break;
     case EnumMqttDefaultTopics.Panel:
      GroupName = AppResources.Panel;
      break;
     case EnumMqttDefaultTopics.ProgramManual:
      GroupName = AppResources.ManualStart;
      break;
     case EnumMqttDefaultTopics.Program1:
      GroupName = AppResources.AutomaticProgram1;
      break;
     case EnumMqttDefaultTopics.Program2:
      GroupName = AppResources.AutomaticProgram2;
      break;
     case EnumMqttDefaultTopics.Program3:
      GroupName = AppResources.AutomaticProgram3;
      break;
     case EnumMqttDefaultTopics.Program4:
      GroupName = AppResources.AutomaticProgram4;
      break;
     default: break;
    }
   }
   else
   {
    GroupName = title;
   }
   
   // Loads this section's Structure from the device and starts an empty Settings list.
   InitSettings(obj);
  }

  public void SetSettings(EnumMqttDefaultTopics settingsObj)
  {
   if (!MultiSettings.ContainsKey(settingsObj))
   {
    // The child gets its topic-based name, so the combo item text is that name in upper case.
    ID4SettingsGroup newSG = new ID4SettingsGroup(ID4Device, settingsObj);
    MultiSettings.Add(settingsObj, newSG);
    CurrentSettings = newSG;
    SettingsItems.Add(new ComboBoxItemView 
                       { ItemName = newSG.GroupName, ItemValue = (byte)settingsObj });
   }
   else
   {
    CurrentSettings = MultiSettings[settingsObj];
   }
  }

  /// <summary>
  /// Diagnostic groups never call InitSettings, so Structure stays null and the AddSetting
  /// overloads return null. Their rows come from AddDiagnostic.
  /// </summary>
  public ID4SettingsGroup(ID4Device device)
  {
   ID4Device = device;
   IsDiagnostic = true;
   GroupName = AppResources.Diagnostic;
  }
 }
}
