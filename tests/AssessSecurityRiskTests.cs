namespace Sitecore.Support.Form.Submit.Tests
{
  using System;
  using Sitecore.Data;
  using Sitecore.Form.Core.Controls.Data;
  using Sitecore.Form.Core.Submit;
  using Xunit;

  public class AssessSecurityRiskTests
  {
    private static AssessSecurityRisk Action()
    {
      return new AssessSecurityRisk { UnsafeChars = "&lt;|&gt;" };
    }

    private static ControlResult Field(string name, object value)
    {
      return new ControlResult { FieldName = name, Value = value };
    }

    private static string Fail(AssessSecurityRisk action, params ControlResult[] fields)
    {
      // Assert.Throws passes only for exactly Exception, not a subclass, and hands back the thrown
      // exception so its message can be compared.
      return Assert.Throws<Exception>(() => action.Execute(new ID(), fields)).Message;
    }

    [Fact]
    public void RejectsUnsafeFieldsNamingThem()
    {
      Assert.Equal("The field B holds unsafe characters.", Fail(Action(), Field("A", "Ann"), Field("B", "<b>")));
      // Two failing fields take the plural text, their names joined with ", ".
      Assert.Equal("The fields A, B hold unsafe characters.", Fail(Action(), Field("A", "1>0"), Field("B", "<b>")));
      var action = Action();
      action.FailedMessage = "Check {0}";
      // A set FailedMessage replaces the localized text, and {0} still receives the names.
      Assert.Equal("Check A, B", Fail(action, Field("A", "1>0"), Field("B", "<b>")));
    }

    [Fact]
    public void EncodesUnsafeCharsWhenEnabled()
    {
      var action = Action();
      action.EnableEncodeUnsafeChars = true;
      var bold = Field("B", "<b>");
      var item = Field("C", "<item>a</item><item>1>0</item>");
      action.Execute(new ID(), new[] { bold, item });
      Assert.Equal("&lt;b&gt;", bold.Value);
      // The item tags are left intact, while the '>' inside "1>0" is encoded.
      Assert.Equal("<item>a</item><item>1&gt;0</item>", item.Value);
    }

    [Fact]
    public void StaysHidden()
    {
      Assert.Equal(ActionState.Hidden, Action().QueryState(new ActionContext()));
    }

    [Fact]
    public void RefusesEntriesThatAreNotOneCharacter()
    {
      var action = Action();
      action.UnsafeChars = "&lt;|ab";
      // "ab" is two characters, so that entry is refused.
      Assert.Throws<ArgumentException>(() => action.Execute(new ID(), new[] { Field("A", "Ann") }));
    }

    [Fact]
    public void ChecksDecodedValuesButNotItemTagsOrNulls()
    {
      // "&lt;" is decoded before the check, so it counts as '<'.
      Assert.Equal("The field A holds unsafe characters.", Fail(Action(), Field("A", "&lt;")));
      // Passes simply by not throwing.
      Action().Execute(new ID(), new[] { Field("B", "<item>a</item>"), Field("C", null) });
    }
  }
}
