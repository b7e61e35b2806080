namespace Sitecore.Support.Form.Submit
{
  using Sitecore.Diagnostics;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using System.Text.RegularExpressions;
  using System.Web;
  using Sitecore.Form.Core.Controls.Data;
  using Sitecore.Form.Core.Submit;
  using Sitecore.WFFM.Core.Resources;

  public class AssessSecurityRisk : BaseCheckAction
  {
    public bool EnableEncodeUnsafeChars { get; set; }
    public string FailedMessage { get; set; }
    public string UnsafeChars { get; set; }

    public override void Execute(Sitecore.Data.ID formid, IEnumerable<ControlResult> fields)
    {
      var lst = new List<string>();

      foreach (var fieldValue in fields)
      {
        if (fieldValue.Value != null)
        {
          // Decode first so that characters submitted as HTML entities are checked as the
          // characters they stand for.
          var text = HttpUtility.HtmlDecode(fieldValue.Value.ToString());
          var parts = new[] { text };

          // Values that start with an item tag have all item tags removed, so the tag brackets are
          // not reported as unsafe characters, nor encoded: the split keeps them at odd indices.
          if (text.StartsWith("<item>"))
          {
            parts = Regex.Split(text, "(</?item>)");
            text = text.Replace("<item>", string.Empty).Replace("</item>", string.Empty);
          }

          // UnsafeChars is a pipe-separated list of entries. For example, "&lt;|&gt;" yields the
          // characters '<' and '>' here, and "&lt;" and "&gt;" below.
          var unsafeCharsToArray = UnsafeChars.Split('|').Select(HttpUtility.HtmlDecode).Where(c => c.Length == 1).Select(c => c[0]).ToArray();
          var replacementChars = UnsafeChars.Split('|').Where(c => c.Length > 0).ToArray();

          // Index i pairs each character with its raw entry. Any entry that does not decode to
          // exactly one character breaks that pairing, so the setting is rejected.
          if (unsafeCharsToArray.Length != replacementChars.Length)
          {
            var s = new StringBuilder();
            var s2 = new StringBuilder();
            unsafeCharsToArray.ToList().ForEach(a => s.Append(a + ","));
            replacementChars.ToList().ForEach(a => s2.Append(a + ","));
            throw new ArgumentException("Web form validation parameters are incorrect + " + s + " | " + s2);
          }

          if (EnableEncodeUnsafeChars)
          {
            var decoded = string.Concat(parts);
            for (var i = 0; i < unsafeCharsToArray.Length; i++)
            {
              for (var j = 0; j < parts.Length; j += 2)
              {
                parts[j] = parts[j].Replace(unsafeCharsToArray[i].ToString(), replacementChars[i]);
              }
            }

            // Only write the value back when encoding changed it.
            var encoded = string.Concat(parts);
            if (!string.Equals(encoded, decoded, StringComparison.Ordinal))
            {
              fieldValue.Value = encoded;
            }
          }
          else if (text.IndexOfAny(unsafeCharsToArray) >= 0)
          {
            lst.Add(fieldValue.FieldName);
          }
        }
      }

      if (lst.Count > 0)
      {
        // A configured FailedMessage replaces the localized text. Its {0} receives the field names
        // joined by commas.
        var failedMessage = FailedMessage ?? (lst.Count == 1 ? ResourceManager.Localize("VALIDATE_INPUT_FAILED") : ResourceManager.Localize("VALIDATE_INPUT_FAILED_MULTIPLE"));

        throw new Exception(string.Format(failedMessage, string.Join(", ", lst)));
      }
    }

    public override ActionState QueryState(ActionContext context)
    {
      return ActionState.Hidden;
    }
  }
}
