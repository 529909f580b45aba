/*
 * View model for a named group of light devices. Equality and hashing depend only on GroupName, so
 * two groups with the same name are equal whatever devices they hold. AddDevice skips a device
 * that is already present, and Refresh sets IsShowed from the device count.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ZalriLia.App.Models;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.Lib;
using Xamarin.Forms;


namespace ZalriLia.App.Models.Devices

{
 public class ID4Group : AppViewModel, IEquatable<ID4Group>
 {
  public string GroupName { get; set; }
  public ObservableCollection<ID4LightDeviceViewModel> Devices { get; set; } = new ObservableCollection<ID4LightDeviceViewModel>();
  
  public int CountAll
  {
   get
   {
    return Devices.Count;
   }
  }

  public override int GetHashCode()
  {
   if (GroupName == null)
   {
    // A null name hashes to int.MinValue. This matches Equals, which treats two null names as
    // equal.
    return int.MinValue;
   }
   return GroupName.GetHashCode();
  }

  public override bool Equals(object obj)
  {
   return obj is ID4Group group && Equals(group.GroupName, GroupName);
  }

  public void AddDevice(ID4LightDeviceViewModel device)
  {
   
   if (!Devices.Contains(device))
   {
    Devices.Add(device);
   }

   OnPropertyChanged(nameof(Devices));
  }

  public void Refresh()
  {
   OnPropertyChanged(nameof(Devices));
   IsShowed = CountAll > 0;
   OnPropertyChanged(nameof(IsShowed));
  }

  public bool Equals(ID4Group other)
  {
   return other != null && String.Equals(GroupName, other.GroupName);
  }
 }
}
