/*
 * Maps a "share_names" list whose "share" items each hold a share name and a USB handle, all in
 * the empty namespace.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;               // DataContract
using System.Runtime.InteropServices;             // DllImport, StructLayout, MarshalAs
using System.Xml.Serialization;                   // XmlEnum



namespace WDNet {
  [KnownType(typeof(share_names_share))]
  [DataContract(Name = "share",Namespace="")]
  public class share_names_share {
    /// <summary>
    /// Order puts share_name before usb_handle when the data contract serializer reads or writes a
    /// share.
    /// </summary>
    [DataMember(Name = "share_name", Order = 1)]
    public string share_name;
    [DataMember(Name = "usb_handle", Order = 2)]
    public string usb_handle;
  }


  /// <summary>
  /// ItemName equals the item type's contract name "share", so each child element becomes one list
  /// entry.
  /// </summary>
  [KnownType(typeof(share_names_share[]))]
  [CollectionDataContract(Name = "share_names", Namespace = "", ItemName = "share")]
  public class share_names : List<share_names_share> { 
  }

}
