namespace Life.Model
{
    public sealed partial class DefinitionManager : Data.ManagerBase<Data.IDefinitionGroupCollection>
    {
        /// <summary>
        /// Registers every definition group once; each type may appear only once, because
        /// ManagerBase keys groups by type name. JsonMapper fills only groups registered here.
        /// </summary>
        public DefinitionManager()
        {
            base.A(A());
            base.A(b());
            base.A(B());
            base.A(C());
            base.A(c());
            base.A(D());
            base.A(d());
            base.A(E());
            base.A(e());
            base.A(F());
            base.A(f());
            base.A(G());
            base.A(g());
            base.A(H());
            base.A(h());
            base.A(I());
            base.A(i());
            base.A(J());
            base.A(j());
            base.A(K());
            base.A(k());
            base.A(L());
            base.A(l());
            base.A(M());
            base.A(m());
            base.A(N());
            base.A(n());
        }

        /// <summary>
        /// Object held only to be used as a lock.
        /// </summary>
        private readonly object entryLock = new object();
    }
}
