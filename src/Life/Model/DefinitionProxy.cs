/*
 * Holds the DefinitionManager given at construction in a readonly field, so the reference cannot
 * be replaced once the proxy is built.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class DefinitionProxy : CustomProxy<DefinitionProxy>
  {
    public readonly DefinitionManager DefinitionManager;

    public DefinitionProxy(DefinitionManager definitionManager)
    {
      DefinitionManager = definitionManager;
    }
  }
}
