/*
 * Holds a list of setting input views bound to one device data structure and writes the user's
 * edited values back into that structure's byte buffer. A container can hand its additions to a
 * child: while CurrentSettings is set, both AddSetting overloads pass the call to it. InitSettings
 * on a parent initializes each child in MultiSettings with its topic key. That step gives the
 * child an empty view list and loads its Structure from the device, so it must run before views
 * are added. RefreshStructureOnDataChanged attaches a callback to watched data types, and Dispose
 * detaches it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.App.Views.CView.Settings.Controls;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;

namespace ZalriLia.App.Models.Devices
{
 public abstract class AbSettingsContainer : AppViewModel, ISettingsContainer, IDisposable
 {
  public ObservableCollection<BaseInputView> Settings { get; set; } = new ObservableCollection<BaseInputView>();
  /// <summary>
  /// Child containers keyed by topic. Subclasses fill this dictionary, and InitSettings()
  /// initializes each entry.
  /// </summary>
  public Dictionary<EnumMqttDefaultTopics, AbSettingsContainer> MultiSettings { get; set; } = new Dictionary<EnumMqttDefaultTopics, AbSettingsContainer>();
  private AbSettingsContainer _CurrentSettings;
  /// <summary>
  /// When this is non-null, both AddSetting overloads give the call to this container and leave
  /// this instance's own Settings unchanged.
  /// </summary>
  public AbSettingsContainer CurrentSettings
  {
   get => _CurrentSettings;
   set => _CurrentSettings = value;
  }
  
  public ID4Device ID4Device { get; protected set; }

  public LibMqttDataFromDevice Structure { get; protected set; }

  public EnumMqttDefaultTopics SettingsObj { get; protected set; }
  public ObservableCollection<ComboBoxItemView> SettingsItems { get; set; } = new ObservableCollection<ComboBoxItemView>();
  
  public void AddSetting(BaseInputView view)
  {
   Settings.Add(view);
  }
  
  /// <summary>
  /// Picks a view from the parameter's data type. Bit gives a switch, the numeric types from Byte
  /// to Double give a numeric entry, and String and Pass give a text entry. It returns null when
  /// there is no Structure, when the parameter has no data type, or when any exception is raised,
  /// including the one thrown for an unhandled type.
  /// </summary>
  public BaseInputView AddSetting(string parameter, LibDataType hideDataType = null, dynamic hideValues = null, ValuesType valuesAction = ValuesType.ValueHide)
  {
   try
   {
    
    if (CurrentSettings == null)
    {
     if (Structure == null)
     {
      return null;
     }

     var type = Structure!.GetDataType(parameter);

     if (type == null)
     {
      return null;
     }
    
     // An existing but empty buffer is replaced by a zeroed one of Structure.Size bytes so the
     // views have bytes to read. A null buffer is left as it is.
     if (Structure.Buffer != null && Structure.Buffer.Length == 0)
     {
      Structure.SetIncomingBuffer(new byte[Structure.Size]);
     }

     BaseInputView view = null;
     // Only ValueShow makes showValues true. The default ValueHide gives false.
     bool showValues = valuesAction == ValuesType.ValueShow;
     switch (type.ParameterType)
     {
      case EnumDataTypes.Bit:
       view = new SwitchSettingView(parameter, Structure, ID4Device.Firmware);
       break;
     
      case EnumDataTypes.Byte:
       view = new NumericDynamicEntrySettingsView(parameter, Structure, ID4Device.Firmware);
       break;
     
      case EnumDataTypes.Int16:
       view = new NumericDynamicEntrySettingsView(parameter, Structure, ID4Device.Firmware);
       break;
     
      case EnumDataTypes.UInt16:
       view = new NumericDynamicEntrySettingsView(parameter, Structure, ID4Device.Firmware);
       break;
     
      case EnumDataTypes.Int32:
       view = new NumericDynamicEntrySettingsView(parameter, Structure, ID4Device.Firmware);
       break;
     
      case EnumDataTypes.UInt32:
       view = new NumericDynamicEntrySettingsView(parameter, Structure, ID4Device.Firmware);
       break;
     
      case EnumDataTypes.Float:
       view = new NumericDynamicEntrySettingsView(parameter, Structure, ID4Device.Firmware);
       break;
     
      case EnumDataTypes.Double:
       view = new NumericDynamicEntrySettingsView(parameter, Structure, ID4Device.Firmware);
       break;
      
      case EnumDataTypes.String:
       view = new StringEntryView(parameter, Structure, ID4Device.Firmware);
       break;
      case EnumDataTypes.Pass:
       view = new StringEntryView(parameter, Structure, ID4Device.Firmware);
       break;
       
      default: break;
     }

     if (view == null)
     {
      throw new Exception("InputView not created");
     }
     
     if (view?.BaseModel != null)
     {
      view.BaseModel.SetHideDataType(hideDataType, hideValues, showValues);
     }
     
     Settings.Add(view);
    
     return view;
    }
    else
    {
     return CurrentSettings.AddSetting(parameter, hideDataType, hideValues, valuesAction);
    }
   }
   catch(Exception e)
   {
    // Every failure in the body ends here, so callers only ever see a null result.
    var err = e.Message;
    return null;
   } 
     
  }
  
  /// <summary>
  /// Creates T through reflection, so T needs a public constructor that takes the parameter name,
  /// the structure and the firmware. If that constructor is missing, the call throws and the method
  /// returns null. Unlike the other overload, this one does not check that the parameter has a data
  /// type in the structure.
  /// </summary>
  public T AddSetting<T>(string parameter, LibDataType hideDataType = null, dynamic hideValues = null, ValuesType valuesAction = ValuesType.ValueHide) where T : BaseInputView
  {
   try
   {
    
    if (CurrentSettings == null)
    {
     if (Structure == null)
     {
      return null;
     }
     
     if (Structure.Buffer != null && Structure.Buffer.Length == 0)
     {
      Structure.SetIncomingBuffer(new byte[Structure.Size]);
     }
     
     T view = default;
     bool showValues = valuesAction == ValuesType.ValueShow;
     view = (T)Activator.CreateInstance(typeof(T), parameter, Structure, ID4Device.Firmware);
     
     if (view != null && view.BaseModel != null)
     {
      view.BaseModel.SetHideDataType(hideDataType, hideValues, showValues);
     }

     Settings.Add(view);
    
     return view;
    }
    else
    {
     return CurrentSettings.AddSetting<T>(parameter, hideDataType, hideValues, valuesAction);
    }
   }
   catch(Exception e)
   {
    var err = e.Message;
    return null;
   } 
     
  }

  private Action _Action;
  private LibDataType[] _ObservedData;

  /// <summary>
  /// Calls the protected overload on each child with its own key. The parent's own Settings and
  /// Structure are left unchanged.
  /// </summary>
  public void InitSettings()
  {
   foreach (var setting in MultiSettings)
   {
    setting.Value.InitSettings(setting.Key);
   }
  }

  /// <summary>
  /// Replaces Settings with a new empty collection, which drops any views added before this call.
  /// </summary>
  protected void InitSettings(EnumMqttDefaultTopics obj)
  {
   Settings = new ObservableCollection<BaseInputView>();
   SettingsObj = obj;
   
   Structure = ID4Device.GetStructure(obj);
  }

  public void Reset()
  {
   foreach (var settingView in Settings)
   {
    settingView.BaseModel.Refresh();
   }
  }

  public void Refresh()
  {
   foreach (var settingView in Settings)
   {
    settingView.BindingContext = settingView;
   }
  }

  /// <summary>
  /// Starts from the array that Structure.Buffer returns. For each view whose model reports
  /// ValueChanged, it copies that model's encoded bytes to the data type's BufferIndex. For
  /// example, a 2-byte value at index 4 fills bytes 4 and 5. Bytes for unchanged values stay as
  /// they were in that array.
  /// </summary>
  public byte[] GetBufferToSend()
  {
   byte[] buffer = Structure.Buffer;
   
   foreach (var settingView in Settings)
   {
    if (settingView.BaseModel != null && settingView.BaseModel.ValueChanged)
    {
     var value = settingView.BaseModel.GetDataTypeValue();
     var idx = settingView.BaseModel.DataType.BufferIndex;
     Array.Copy(value, 0, buffer, idx, value.Length);
    }
   }
   return buffer;
  }

  protected AbSettingsContainer()
  {
   
  }
  
  /// <summary>
  /// Diagnostic rows go straight into this container's Settings, even when CurrentSettings is set.
  /// </summary>
  public void AddDiagnostic(int workingIdx, LibDataType settingParameter, bool valuesEnable, params object[] values)
  {
   Settings.Add(new DiagnosticFieldView(workingIdx, settingParameter, valuesEnable, ID4Device.Firmware, values));
  }
  
  public void AddDiagnostic(int workingIdx)
  {
   Settings.Add(new DiagnosticFieldView(workingIdx, ID4Device.Firmware));
  }

  /// <summary>
  /// A property change on any watched data type runs the stored action.
  /// </summary>
  private void Type_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
   _Action?.Invoke();
  }

  /// <summary>
  /// Keeps a single action and a single watched array. The handlers stay attached until Dispose
  /// detaches them from the stored array.
  /// </summary>
  public void RefreshStructureOnDataChanged(LibDataType[] observedData, Action action)
  {
   _Action = action;
   _ObservedData = observedData;
   foreach(var type in observedData)
   {
    type.PropertyChanged += Type_PropertyChanged;
   }
  }

  /// <summary>
  /// Clears the action first, then unhooks the handler from each watched data type if an array was
  /// stored.
  /// </summary>
  public void Dispose()
  {
   _Action = null;
   if (_ObservedData != null)
   {
    foreach (var type in _ObservedData)
    {
     type.PropertyChanged -= Type_PropertyChanged;
    }
   }
  }
  
 }
}
