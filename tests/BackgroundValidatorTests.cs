/*
 * xUnit tests of BackgroundValidator as seen from outside. Named validations are appended before
 * Start and values are fed with UpdateValue. Results arrive later on the dispatcher thread through
 * ValidationChanged, so each check pumps the dispatcher with Pump.Until and counts changes. The
 * tests cover per-name states, the overall ValidationPassed flag, refusals when appending,
 * disabling and re-enabling, forced revalidation and a handler that disposes the validator.
 */
using Xunit;

namespace EvviRa.Tests
{
  public class BackgroundValidatorTests
  {
    /// <summary>
    /// Only the empty string fails; anything else, spaces included, passes.
    /// </summary>
    static bool NotEmpty(string value) { return value != ""; }

    [Fact]
    public void ValidatesUpdatedValuesOnTheTimer()
    {
      BackgroundValidator validator = new BackgroundValidator();
      int changes = 0;
      validator.ValidationChanged += (s, e) => changes++;
      Assert.True(validator.AppendValidation("A", NotEmpty));
      Assert.True(validator.AppendValidation("B", NotEmpty));
      validator.Start();

      validator.UpdateValue("A", "");
      // Results are not ready when UpdateValue returns; waiting for the first change makes the
      // asserts after it meaningful.
      Assert.True(Pump.Until(() => changes == 1));
      Assert.False(validator.ValidationPassed);
      Assert.Equal(ValidatedStateType.Error, validator.GetValidatedState("A"));

      // B passes, but A, not updated since, still fails
      validator.UpdateValue("B", "b");
      Assert.True(Pump.Until(() => changes == 2));
      Assert.Equal(ValidatedStateType.Success, validator.GetValidatedState("B"));
      Assert.False(validator.ValidationPassed);

      validator.UpdateValue("A", "a");
      Assert.True(Pump.Until(() => changes == 3));
      Assert.True(validator.ValidationPassed);
      // A name that was never appended reports Unknown instead of failing.
      Assert.Equal(ValidatedStateType.Unknown, validator.GetValidatedState("C"));
      validator.Dispose();
    }

    [Fact]
    public void HandlerMayStopTheValidator()
    {
      BackgroundValidator validator = new BackgroundValidator();
      int changes = 0;
      // The handler disposes the validator from inside the validator's own notification.
      validator.ValidationChanged += (s, e) => { changes++; validator.Dispose(); };
      validator.AppendValidation("A", NotEmpty);
      validator.Start();

      validator.UpdateValue("A", "a");
      Assert.True(Pump.Until(() => changes == 1));
      validator.UpdateValue("A", "");
      // False is expected: after disposal, no further change arrives within 300 ms.
      Assert.False(Pump.Until(() => changes == 2, 300));
    }

    [Fact]
    public void AppendValidationRefusals()
    {
      BackgroundValidator validator = new BackgroundValidator();
      Assert.False(validator.AppendValidation("", NotEmpty));
      Assert.False(validator.AppendValidation("  ", NotEmpty));
      Assert.False(validator.AppendValidation("A", null));
      Assert.True(validator.AppendValidation("A", NotEmpty));
      Assert.False(validator.AppendValidation("A", NotEmpty));
      validator.Start();
      // Appending is refused once the validator has started.
      Assert.False(validator.AppendValidation("B", NotEmpty));
      validator.Stop();
    }

    [Fact]
    public void DisabledValidationIsNotCounted()
    {
      BackgroundValidator validator = new BackgroundValidator();
      int changes = 0;
      validator.ValidationChanged += (s, e) => changes++;
      validator.AppendValidation("A", NotEmpty);
      validator.AppendValidation("B", false, NotEmpty);
      validator.Start();

      // Updating a disabled validation is refused and leaves its state Disabled.
      Assert.False(validator.UpdateValue("B", ""));
      Assert.Equal(ValidatedStateType.Disabled, validator.GetValidatedState("B"));
      validator.UpdateValue("A", "");
      Assert.True(Pump.Until(() => changes == 1));
      validator.DisableValidation("A");
      // Disabling the failing A raises a change, and with B disabled no enabled validation fails,
      // so the whole passes.
      Assert.True(Pump.Until(() => changes == 2));
      Assert.True(validator.ValidationPassed);
      validator.EnableValidation("A");
      Assert.True(Pump.Until(() => changes == 3));
      Assert.False(validator.ValidationPassed);
      validator.Stop();
    }

    [Fact]
    public void ForceAllValidationsRevalidatesStoredValues()
    {
      BackgroundValidator validator = new BackgroundValidator();
      int changes = 0;
      bool strict = false;
      validator.ValidationChanged += (s, e) => changes++;
      // The rule reads strict from the closure, so it can be tightened without feeding a new
      // value.
      validator.AppendValidation("A", value => !strict || value.Length > 3);
      validator.Start();

      validator.UpdateValue("A", "abc");
      Assert.True(Pump.Until(() => changes == 1));
      Assert.True(validator.ValidationPassed);

      strict = true;
      // Revalidates the stored "abc": three characters is not more than three, so A turns to
      // Error.
      validator.ForceAllValidations();
      Assert.True(Pump.Until(() => changes == 2));
      Assert.False(validator.ValidationPassed);
      Assert.Equal(ValidatedStateType.Error, validator.GetValidatedState("A"));
      validator.Stop();
    }
  }
}
