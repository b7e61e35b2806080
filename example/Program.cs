// The start, as the host for one submission: Name=Value sets the action's property Name, else a field.
namespace Example
{
  using System;
  using System.Collections.Generic;
  using Sitecore.Data;
  using Sitecore.Form.Core.Controls.Data;
  using Sitecore.Support.Form.Submit;

  public static class Program
  {
    public static int Main(string[] args)
    {
      var action = new AssessSecurityRisk();
      var fields = new List<ControlResult>();
      foreach (var arg in args)
      {
        // A count of 2 keeps any later '=' in the value, so "A=1=2" gives A and "1=2"; an argument
        // without '=' has no pair[1] and throws.
        var pair = arg.Split('=', 2);
        var property = typeof(AssessSecurityRisk).GetProperty(pair[0]);
        if (property != null)
        {
          // Text that does not convert to the property's type throws here, outside the try, so
          // Main never returns 1 for it.
          property.SetValue(action, Convert.ChangeType(pair[1], property.PropertyType));
        }
        else
        {
          fields.Add(new ControlResult { FieldName = pair[0], Value = pair[1] });
        }
      }

      try
      {
        action.Execute(new ID(), fields);
      }
      catch (Exception e)
      {
        Console.WriteLine(e.Message);
        return 1;
      }

      // Values are printed after Execute because the action may rewrite them in place.
      foreach (var field in fields)
      {
        Console.WriteLine(field.FieldName + "=" + field.Value);
      }

      return 0;
    }
  }
}
