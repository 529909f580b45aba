/*
 * Exposes a device status message as properties, each backed by a single-byte field registered in
 * the constructor. Getters read the stored field through GetValue and setters write it through
 * SetDataValue. Booleans are stored as 0 or 1, Status is mapped to EnumDeviceStatus, and
 * GetImageName turns the Image code into a text label.
 */
using System;
using ZalriLia.Lib.Models.MasterData;

namespace ZalriLia.Lib.API
{
    public class LibDVCStatus : LibMqttDataFromDevice
    {
        public bool Connected
        {
            // Only a stored value of exactly 1 reads as true; any other byte reads as false.
            get { return (byte)GetValue("Connected") == 1; }
            set {
				byte l_b = 0;
				if(value) l_b = 1;
				SetDataValue("Connected", l_b);
				}
        }

        public EnumDeviceStatus Status
        {
            get { 
				try
				{
            		// Unboxing throws if the stored value is null or not a byte. The catch turns
            		// that case, and any other failure, into Unknown instead of passing it to the
            		// caller.
            		return (EnumDeviceStatus)(byte) GetValue("Status");
				}catch
				{
					return EnumDeviceStatus.Unknown;
				}
				}
            set {
				try
				{
					byte l_b = (byte)value;
            		SetDataValue("Status", l_b);
				}catch
				{
					// If converting or storing the value throws, the field is written as 0.
					SetDataValue("Status",(byte) 0);
				}
				}
        }
        public byte Warnings
        {
            // There is no try/catch here, so a missing or non-byte value throws to the caller,
            // unlike Status.
            get { return (byte)GetValue("Warnings"); }
            set {SetDataValue("Warnings", value);}
        }
        public bool Expired
        {
			get { return (byte)GetValue("Expired") == 1; }
            set {
				byte l_b = 0;
				if(value) l_b = 1;
							SetDataValue("Expired", l_b);
			}
        }

		public byte AlarmCode
        {
            get { return (byte)GetValue("AlarmCode"); }
            set {SetDataValue("AlarmCode", value);}
        }

        public byte Image
        {
			get { return (byte) GetValue("Image");}
            set { SetDataValue("Image", value); }
        }
		/// <summary>
		/// Codes 3 and 4, and every code not listed, return an empty string. For example, Image 30
		/// gives "Turbine".
		/// </summary>
		public string GetImageName()
		{
			string l_s = string.Empty;
			switch(Image)
			{
				case 2:
					l_s="DieselPump"; break;
				case 30:
					l_s="Turbine"; break;
				case 31:
					l_s="Hydraulic"; break;
				case 32:
					l_s="Combined"; break;
				case 5:
					l_s="ElectricPump"; break;
				case 6:
					l_s="Inverter"; break;
				case 3:
				case 4:
				default:
					break;
			}
			return l_s;
		}

        public byte Hardware
        {
			get {return (byte) GetValue("Hardware");}
            set { SetDataValue("Hardware", value); }
        }
        public byte Firmware
        {
			get {return (byte) GetValue("Firmware");}
            set { SetDataValue("Firmware", value); }
        }

        public LibDVCStatus()
        {
            // Each field is one byte with no scaling. Init is called only after all eight fields
            // are registered.
            AddDataType(new LibDataType("Connected", EnumDataTypes.Byte, null, null, 0, null, null));
            AddDataType(new LibDataType("Status", EnumDataTypes.Byte, null, null, 0, null, null));
            AddDataType(new LibDataType("Warnings", EnumDataTypes.Byte, null, null, 0, null, null));
            AddDataType(new LibDataType("Expired", EnumDataTypes.Byte, null, null, 0, null, null));
            AddDataType(new LibDataType("Image", EnumDataTypes.Byte, null, null, 0, null, null));
            AddDataType(new LibDataType("Hardware", EnumDataTypes.Byte, null, null, 0, null, null));
            AddDataType(new LibDataType("Firmware", EnumDataTypes.Byte, null, null, 0, null, null));
            AddDataType(new LibDataType("AlarmCode", EnumDataTypes.Byte, null, null, 0, null, null));
			Init();
        }
    }
}
