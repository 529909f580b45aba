/*
 * Program entry that pairs an ID with a data type; the current value of that data type serves as
 * the program's name.
 */
using ZalriLia.App.Resx;
using ZalriLia.Lib.Models.MasterData;

namespace ZalriLia.App.Models.Devices
{
 public class Program
 {
  public string ID { get; set; }

  public LibDataType ProgramType { get; set; }

  public string ProgramName => ProgramType?.GetValue();

  public const string _PARAM_NAME = "programName";
 }
}
