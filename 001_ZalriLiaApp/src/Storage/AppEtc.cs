/*
 * SQLite table of name-value text pairs, with names capped at 100 characters and values at
 * 5,242,880.
 */
using SQLite;
namespace ZalriLia.App.Storage;


[Table("AppEtc")]
public class AppEtc
{
    public AppEtc() { }
    [PrimaryKey, AutoIncrement]
    public int Oid { get; set; }
    [MaxLength(100)]
    public string Name { get; set; }
    [MaxLength(5242880)]
    public string Value { get; set; }
}
