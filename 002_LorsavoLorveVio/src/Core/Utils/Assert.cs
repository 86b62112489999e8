/*
 * Assertion helpers for integration tests that report a failure through a callback the caller
 * supplies, then throw. Every check funnels into Condition, so the callback always runs before the
 * exception. The other checks only build a condition and a default message for it.
 */
using System;

namespace Lorsavo.LorveVio.Core.Utils
{
	public class Assert
	{
        private readonly Action<string> assertFailAction;

        public Assert(Action<string> assertFailAction)
        {
            this.assertFailAction = assertFailAction;
        }

		public void Condition(bool condition, string failMessage = "Integration Test Fail")
		{
			if (!condition)
            {
                assertFailAction(failMessage);
				throw new Exception(failMessage);
            }
		}

        public void IsTrue(bool condition, string failMessage = "Integration Test Fail")
        {
            Condition(condition, failMessage);
        }

        public void IsFalse(bool condition, string failMessage = "Integration Test Fail")
        {
            Condition(!condition, failMessage);
        }

        public void AreEqual<T>(T testValue, T referenceValue, string errorMessage = null)
        {
            // Equals is called on testValue, so a null reference testValue throws
            // NullReferenceException before Condition runs, and the callback is skipped.
            Condition(testValue.Equals(referenceValue), errorMessage ?? $"Got \"{testValue}\" instead of \"{referenceValue}\"");
        }

        public void Equal<T>(T testValue, T referenceValue, string errorMessage = null)
        {
            AreEqual(testValue, referenceValue, errorMessage);
        }

        public void IsNull(object o, string errorMessage = null)
        {
            Condition(o == null, errorMessage ?? $"Expected null reference");
        }

        public void IsNotNull(object o, string errorMessage = null)
        {
            Condition(o != null, errorMessage ?? $"Expected non-null reference");
        }

        public void Throws(Action a)
        {
            bool error = false;
            // Any exception counts as the expected throw, whatever its type. An action that
            // returns normally fails with a fixed message.
            try
            {
                a();
            } catch(Exception)
            {
                error = true;
            }
            Condition(error, "Should have thrown!");
        }

        public void Fail(string failMessage = "Integration Test Fail")
        {
            Condition(false, failMessage);
        }
	}	
}
