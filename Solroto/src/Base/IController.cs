/*
 * Exposes the list of game objects that an object controls.
 */
using System.Collections.Generic;

namespace Solroto.Base
{
    public interface IController
    {
        IList<IGameObject> ControlledObjects { get; }
    }
}
