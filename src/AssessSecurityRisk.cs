/*
 * Screens submitted form field values for configured unsafe characters, and either rejects the
 * submission or rewrites the values with encoded replacements. Each value is HTML-decoded and any
 * item tags are split out. UnsafeChars is then parsed into single characters paired with their raw
 * entries. Fields that fail are collected across all fields and reported in one exception at the
 * end.
 */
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
    /// <summary>
    /// When true, unsafe characters are replaced in the value instead of failing the field.
    /// </summary>
    public bool EnableEncodeUnsafeChars { get; set; }
    public string FailedMessage { get; set; }
    /// <summary>
    /// Parsed again for every non-null field, and each entry must decode to exactly one character.
    /// </summary>
    public string UnsafeChars { get; set; }

    public override void Execute(Sitecore.Data.ID formid, IEnumerable<ControlResult> fields)
    {
      var failedFields = new List<string>();

      foreach (var field in fields)
      {
        if (field.Value != null)
        {
          var text = HttpUtility.HtmlDecode(field.Value.ToString());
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
          var unsafeChars = UnsafeChars.Split('|').Select(HttpUtility.HtmlDecode).Where(c => c.Length == 1).Select(c => c[0]).ToArray();
          var replacementChars = UnsafeChars.Split('|').Where(c => c.Length > 0).ToArray();

          // An entry such as "ab" is kept as a replacement but yields no character, so the counts
          // differ and the action throws.
          if (unsafeChars.Length != replacementChars.Length)
          {
            var charList = new StringBuilder();
            var entryList = new StringBuilder();
            unsafeChars.ToList().ForEach(a => charList.Append(a + ","));
            replacementChars.ToList().ForEach(a => entryList.Append(a + ","));
            throw new ArgumentException("Web form validation parameters are incorrect + " + charList + " | " + entryList);
          }

          if (EnableEncodeUnsafeChars)
          {
            var decoded = string.Concat(parts);
            for (var i = 0; i < unsafeChars.Length; i++)
            {
              // Stepping by two rewrites only the text between item tags and leaves the captured
              // tags untouched.
              for (var j = 0; j < parts.Length; j += 2)
              {
                parts[j] = parts[j].Replace(unsafeChars[i].ToString(), replacementChars[i]);
              }
            }

            var encoded = string.Concat(parts);
            // When changed, the stored value stays HTML-decoded apart from the replacements.
            if (!string.Equals(encoded, decoded, StringComparison.Ordinal))
            {
              field.Value = encoded;
            }
          }
          else if (text.IndexOfAny(unsafeChars) >= 0)
          {
            failedFields.Add(field.FieldName);
          }
        }
      }

      if (failedFields.Count > 0)
      {
        // A set FailedMessage overrides both localized messages; {0} receives the comma-joined
        // field names.
        var failedMessage = FailedMessage ?? (failedFields.Count == 1 ? ResourceManager.Localize("VALIDATE_INPUT_FAILED") : ResourceManager.Localize("VALIDATE_INPUT_FAILED_MULTIPLE"));

        throw new Exception(string.Format(failedMessage, string.Join(", ", failedFields)));
      }
    }

    public override ActionState QueryState(ActionContext context)
    {
      // Reported as hidden in every context.
      return ActionState.Hidden;
    }
  }
}
