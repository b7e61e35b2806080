// A plain stand-in for the host's form types, which can't be had here: only what the action uses.
namespace Sitecore.Data
{
  public class ID
  {
  }
}

namespace Sitecore.Diagnostics
{
  // Only imported by the action.
  internal class Namespace
  {
  }
}

namespace Sitecore.Form.Core.Controls.Data
{
  public class ControlResult
  {
    public string FieldName { get; set; }
    public object Value { get; set; }
  }
}

namespace Sitecore.Form.Core.Submit
{
  using System.Collections.Generic;
  using Sitecore.Data;
  using Sitecore.Form.Core.Controls.Data;

  public enum ActionState
  {
    Hidden
  }

  public class ActionContext
  {
  }

  public abstract class BaseCheckAction
  {
    public abstract void Execute(ID formid, IEnumerable<ControlResult> fields);

    public abstract ActionState QueryState(ActionContext context);
  }
}

namespace Sitecore.WFFM.Core.Resources
{
  using System.Collections.Generic;

  public static class ResourceManager
  {
    private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
    {
      { "VALIDATE_INPUT_FAILED", "The field {0} holds unsafe characters." },
      { "VALIDATE_INPUT_FAILED_MULTIPLE", "The fields {0} hold unsafe characters." }
    };

    public static string Localize(string key)
    {
      return Texts[key];
    }
  }
}
