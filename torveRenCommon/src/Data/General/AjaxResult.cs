/*
 * Pairs an ID string with an Error string in one result object.
 */
namespace _torveRen.Common.Data.General;

public class AjaxResult
{
    public string ID { get; set; }
    public string Error { get; set; }
}
