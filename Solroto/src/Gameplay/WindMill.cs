/*
 * Defines an Actor that also acts as an IController, exposing its list of controlled game objects
 * only through the explicitly implemented ControlledObjects property. Clone goes through the
 * protected copy constructor.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Solroto.Graphics;
using Solroto.Gamestates;
using Microsoft.Xna.Framework.Graphics;
using  Solroto.Physics;


namespace Solroto.Gameplay
{
	public class WindMill : Actor, Solroto.Base.IController
	{
		protected List<IGameObject> controlledObjects = new List<IGameObject>();
		public WindMill( string modelName , GameState gameState)
			: base( modelName , gameState )
		{

		}

		/// <summary>
		/// The copy receives its own list, but that list holds the same object references as the
		/// source's list.
		/// </summary>
		protected WindMill(WindMill thing) : base( thing)
		{
			this.controlledObjects.Clear();
			this.controlledObjects.AddRange( thing.controlledObjects ); 
		}

		public override object Clone()
		{
			return new WindMill( this );
		}

		public override string ToString()
		{
			return "WindMill";	
		}

		#region IController Members

		System.Collections.Generic.IList<IGameObject> Solroto.Base.IController.ControlledObjects
		{
			get { return this.controlledObjects; }
		}

		#endregion
	}
}
