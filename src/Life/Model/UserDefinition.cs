namespace Life.Model {
    using System;
    using ProtoBuf;
    
    
    /// <summary>
    /// Defines a user.
    /// </summary>
    [ProtoContract()]
    public sealed class UserDefinition : RootDefinition {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="UserDefinition"/> class.
        /// </summary>
        internal UserDefinition() {
        }
        
        /// <summary>
        /// Returns the type of this definition's corresponding item.
        /// </summary>
        public override Type A() {
            // Return type of item
            return typeof(UserItem);
        }
        
        /// <summary>
        /// Returns the group this definition belongs to.
        /// </summary>
        public UserDefinitionGroup a() {
            // Return definition group (if any)
            return ((null == this.Manager) ? (null) : (this.Manager.Users));
        }
        
        /// <summary>
        /// Adds this definition to its definition group and resolves cross-references.
        /// </summary>
        internal override void A(DefinitionManager definitionManager) {
            // Check parameter
            if ((null != definitionManager)) {
                // Add definition
                base.a(definitionManager);
                // a() must be non-null here: it returns null when B() is null, and this call then
                // throws. A null manager skips registration, and user definitions are not added
                // through g().
                this.a().A(this);
                
                // Add to root definitions
                definitionManager.Roots.A(this);
            }
        }
    }
}
