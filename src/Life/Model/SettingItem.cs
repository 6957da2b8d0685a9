namespace Life.Model {
    using System;

    /// <summary>
    /// 설정 항목.
    /// </summary>
    public sealed class SettingItem {
        /// <summary>
        /// 설정 적용 장소.
        /// </summary>
        [Serializable]
        public enum SettingScope {
            /// <summary>
            /// 로컬.
            /// </summary>
            Local,
            /// <summary>
            /// 글로벌.
            /// </summary>
            Global,
            /// <summary>
            /// 세션.
            /// </summary>
            Session
        }
        /// <summary>
        /// 값 형식.
        /// </summary>
        [Serializable]
        public enum ValueType {
            /// <summary>
            /// 문자열.
            /// </summary>
            String,
            /// <summary>
            /// 정수형 4바이트.
            /// </summary>
            Integer,
            /// <summary>
            /// 실수형 4바이트.
            /// </summary>
            Float,
            /// <summary>
            /// 불린형 1바이트.
            /// </summary>
            Bool,
            /// <summary>
            /// 정수형 8바이트.
            /// </summary>
            Long,
        }

        /// <summary>
        /// 설정.
        /// </summary>
        public readonly Setting Setting;
        /// <summary>
        /// 속성.
        /// </summary>
        public readonly SettingScope Scope;
        /// <summary>
        /// 값 형식.
        /// </summary>
        public readonly ValueType Type;
        /// <summary>
        /// 기본 값.
        /// </summary>
        public readonly object DefaultValue;
        /// <summary>
        /// 고정 키.
        /// </summary>
        public readonly string FixedKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingItem"/> class.
        /// </summary>
        /// <param name="setting">설정.</param>
        /// <param name="scope">속성.</param>
        /// <param name="valueType">값 형식.</param>
        /// <param name="defaultValue">기본 값.</param>
        /// <param name="fixedKey">고정 키.</param>
        public SettingItem(Setting setting, SettingScope scope, ValueType valueType, object defaultValue, string fixedKey = null) {
            this.Setting = setting;
            this.Scope = scope;
            this.Type = valueType;
            this.DefaultValue = defaultValue;
            // A null fixedKey is the default, meaning no fixed key is set.
            this.FixedKey = fixedKey;
        }
    }
}
