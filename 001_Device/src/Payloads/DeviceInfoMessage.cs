/*
 * Packs device identity into fixed-width slots of a 57-byte payload and unpacks it again. Name,
 * serial, model, date and hardware occupy offsets 6 to 54, and a one-byte variant code sits at
 * offset 55. The variant code only carries meaning for models matched against StringTable entries.
 * Writing turns the variant string into 0, 1 or 2, and reading turns it back, logging and falling
 * back to a default when a value is not recognised.
 */
using System;
using System.Text;
using App.Text;
using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class DeviceInfoMessage : Message
  {
    public const Messages MessageKind = Messages.GetDeviceInfoResponse;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public DeviceInfoMessage(byte[] data)
      : base(data, 0)
    {
    }

    public DeviceInfoMessage()
      : this(null)
    {
      this.Initialize(Messages.GetDeviceInfoResponse, 57U);
    }

    public void WriteDeviceInfo(DeviceInfo info)
    {
      // The slot widths 20, 8, 8, 9 and 4 sum to 49. Each offset is the previous one plus its
      // width (6, 26, 34, 42, 51), which leaves 55 for the variant byte.
      this.Initialize(Messages.GetDeviceInfoResponse, 57U);
      this.SetString(info.Name, this._buffer, 6, 20);
      this.SetString(info.Serial, this._buffer, 26, 8);
      this.SetString(info.Model, this._buffer, 34, 8);
      this.SetString(info.Date, this._buffer, 42, 9);
      this.SetString(info.Hardware, this._buffer, 51, 4);
      // Model is matched with == (ordinal, case-sensitive) while variants are matched ignoring
      // case. ModelVariant must be non-null for these two models, or the Equals call throws.
      if (info.Model == StringTable.CachedString206())
      {
        if (info.ModelVariant.Equals(StringTable.CachedString210(), StringComparison.OrdinalIgnoreCase))
        {
          this._buffer[55] = 0;
        }
        else if (info.ModelVariant.Equals(StringTable.CachedString211(), StringComparison.OrdinalIgnoreCase))
        {
          this._buffer[55] = 1;
        }
        else if (info.ModelVariant.Equals(StringTable.CachedString212(), StringComparison.OrdinalIgnoreCase))
        {
          this._buffer[55] = 2;
        }
        else
        {
          // An unrecognised variant for this model is logged and encoded as 0.
          DeviceAPI.WriteLog(StringTable.GetString1044() + info.Name + StringTable.GetString1045() + info.Model + StringTable.GetString1046() + info.ModelVariant + StringTable.GetString1047(), false, false, false, StringTable.CachedString4(), false);
          this._buffer[55] = 0;
        }
      }
      else if (info.Model == StringTable.CachedString209())
      {
        if (info.ModelVariant.Equals(StringTable.CachedString210(), StringComparison.OrdinalIgnoreCase))
        {
          this._buffer[55] = 0;
        }
        else if (info.ModelVariant.Equals(StringTable.CachedString211(), StringComparison.OrdinalIgnoreCase))
        {
          this._buffer[55] = 1;
        }
        else
        {
          // For the second model, unknown variants fall back to code 1, not 0, and this model has
          // no code 2.
          DeviceAPI.WriteLog(StringTable.GetString1044() + info.Name + StringTable.GetString1045() + info.Model + StringTable.GetString1046() + info.ModelVariant + StringTable.GetString1047(), false, false, false, StringTable.CachedString4(), false);
          this._buffer[55] = 1;
        }
      }
      else
        this._buffer[55] = 0;
    }

    /// <summary>
    /// Get all data from this message.
    /// </summary>
    public DeviceInfo ReadDeviceInfo()
    {
      DeviceInfo deviceInfo = new DeviceInfo();
      byte[] nameBytes = new byte[20];
      Buffer.BlockCopy(this._buffer, 6, nameBytes, 0, 20);
      // Each slot is decoded as UTF-8 over its full width, and then every occurrence of the
      // GetString1041 string is removed. The Model comparisons below see this cleaned value.
      deviceInfo.Name = Encoding.UTF8.GetString(nameBytes).Replace(StringTable.GetString1041(), string.Empty);
      byte[] serialBytes = new byte[8];
      Buffer.BlockCopy(this._buffer, 26, serialBytes, 0, 8);
      deviceInfo.Serial = Encoding.UTF8.GetString(serialBytes).Replace(StringTable.GetString1041(), string.Empty);
      byte[] modelBytes = new byte[8];
      Buffer.BlockCopy(this._buffer, 34, modelBytes, 0, 8);
      deviceInfo.Model = Encoding.UTF8.GetString(modelBytes).Replace(StringTable.GetString1041(), string.Empty);
      byte[] dateBytes = new byte[9];
      Buffer.BlockCopy(this._buffer, 42, dateBytes, 0, 9);
      deviceInfo.Date = Encoding.UTF8.GetString(dateBytes).Replace(StringTable.GetString1041(), string.Empty);
      byte[] hardwareBytes = new byte[4];
      Buffer.BlockCopy(this._buffer, 51, hardwareBytes, 0, 4);
      deviceInfo.Hardware = Encoding.UTF8.GetString(hardwareBytes).Replace(StringTable.GetString1041(), string.Empty);
      byte variantCode = this._buffer[55];
      // Reverses the write mapping for the first model. A code above 2 reads back as the
      // CachedString210 variant and is logged together with the raw byte.
      if (deviceInfo.Model == StringTable.CachedString206())
      {
        switch (variantCode)
        {
          case 0:
            deviceInfo.ModelVariant = StringTable.CachedString210();
            break;
          case 1:
            deviceInfo.ModelVariant = StringTable.CachedString211();
            break;
          case 2:
            deviceInfo.ModelVariant = StringTable.CachedString212();
            break;
          default:
            deviceInfo.ModelVariant = StringTable.CachedString210();
            DeviceAPI.WriteLog(string.Format(StringTable.GetString1048(), deviceInfo.Name, deviceInfo.Model, variantCode, deviceInfo.ModelVariant), false, false, false, StringTable.CachedString4(), false);
            break;
        }
      }
      else if (deviceInfo.Model == StringTable.CachedString209())
      {
        switch (variantCode)
        {
          case 0:
            // Code 0 for this model reads back as GetString1049, not the CachedString210 string
            // that WriteDeviceInfo maps to 0.
            deviceInfo.ModelVariant = StringTable.GetString1049();
            break;
          case 1:
            deviceInfo.ModelVariant = StringTable.CachedString211();
            break;
          default:
            deviceInfo.ModelVariant = StringTable.CachedString211();
            DeviceAPI.WriteLog(string.Format(StringTable.GetString1050(), deviceInfo.Name, deviceInfo.Model, variantCode, deviceInfo.ModelVariant), false, false, false, StringTable.CachedString4(), false);
            break;
        }
      }
      else if (deviceInfo.Model == StringTable.CachedString207())
      {
        // For the CachedString207 model the variant byte is ignored and a fixed variant is used.
        deviceInfo.ModelVariant = StringTable.GetString1051();
      }
      else
      {
        if (DeviceAPI.g_LogDebug)
          DeviceAPI.WriteLog(string.Format(StringTable.GetString1052(), deviceInfo.Name, deviceInfo.Model, variantCode), false, false, false, StringTable.CachedString4(), false);
        // Any other model gets an empty variant; the log line appears only when g_LogDebug is set.
        deviceInfo.ModelVariant = string.Empty;
      }
      // DeviceType is derived from the cleaned Model string, after all variant handling is done.
      deviceInfo.DeviceType = deviceInfo.Model.ParseDeviceType();
      if (DeviceAPI.g_LogDebug)
        DeviceAPI.WriteLog(string.Format(StringTable.GetString1053(), deviceInfo.DeviceType, deviceInfo.Serial, deviceInfo.Name, deviceInfo.Model, variantCode, deviceInfo.ModelVariant), false, false, false, StringTable.CachedString4(), false);
      return deviceInfo;
    }
  }
}
