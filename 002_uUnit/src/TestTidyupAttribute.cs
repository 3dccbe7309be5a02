/*
 * Carries one TidyupType for a method or class; the runner acts on ToPreFixtureState and the
 * executor on ToPreTestState, destroying objects created since the matching snapshot.
 */
using System;

namespace uUnit {
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple=false)]
    public class TestTidyupAttribute : Attribute {
        private readonly TidyupType _tidyupType;

        public TestTidyupAttribute (TidyupType tidyupSetting) {
            _tidyupType = tidyupSetting;
        }

        public TidyupType TidyupSetting {
            get {
                return _tidyupType;
            }
        }
    }
}
