using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Solroto.Physics
{
	/// <summary>
	/// Owns every physical and collidable object. Each Update applies gravity and friction, moves
	/// each body once, resolves its overlaps through the handler tables, then flattens everything
	/// except bullets onto the Z = 0 plane.
	/// </summary>
	public class PhysicsManager
	{
		#region COLLISION HANDLERS/TESTS BINDING

		/// <summary>
		/// Share of the time of impact withheld so a body stops just short of contact. 0.05 stops
		/// it at 95% of lambda.
		/// </summary>
		private const float epsilon = .05f;
		private const double epsilon_double = .05f;

		private const float epsilon_small = .00001f;
		private const double epsilon_small_double = .00001f;

		public bool Freeze;

		// Type defs
		public delegate bool	CollisionHandler(float dt, ICollidable a, ICollidable b);						// collision handler
		/// <summary>
		/// Indexed by (sbyte)CollidableType, so every CollidableType value used here must stay
		/// below 8. HandleCollision tries both index orders.
		/// </summary>
		static CollisionHandler[,] collisionHandlers = new CollisionHandler[8,8];								// a 2d matrix containing all our handlers

		public delegate bool	CollisionTest(Shape a, Shape b);                                                // collision test
		/// <summary>
		/// Indexed by (sbyte)ShapeType; values must lie in 0..3.
		/// </summary>
		static CollisionTest[,]		collisionTests = new CollisionTest[4,4];									// a 2d matrix containing all our collision tests

		#region Non-Member Physics functions

		/// <summary>
		/// Reflects v about the plane: v - (1 + coe)(v·n)n. With n = (0,1,0), v = (2,-3,0) and coe
		/// = 0.5, v becomes (2,1.5,0). It then pushes the center out along n if it sits closer than
		/// the radius. Always returns true.
		/// </summary>
		static bool reflect_sphere_plane(ref BoundingSphere sphere, ref Plane plane, float coe, ref Vector3 v)
		{
			Vector3 n = plane.xnaPlane.Normal;
			Vector3 pt = sphere.Center;

			float pn = Vector3.Dot(n, v);
			v = v - ((1 + coe) * pn * n);

			double dist =  dist_point_plane(sphere.Center , plane.xnaPlane);
			if(dist < sphere.Radius )
			{				
				// The 1.05 factor leaves the center slightly outside. Radius 1 at distance 0.8
				// moves it 0.21.
				double diff = sphere.Radius - dist;
				diff *= (1.0+epsilon_double);
				pt			= pt + n*(float)diff;				
			}

			dist= dist_point_plane(sphere.Center , plane.xnaPlane);
			sphere.Center = pt;			
			return true;

		}

		/// <summary>
		/// Positive when the spheres overlap. Radii 1 and 2 with centers 2.5 apart give 0.5.
		/// </summary>
		static double calc_overlap(ref BoundingSphere s1, ref BoundingSphere s2)
		{
			Vector3 e = s2.Center - s1.Center;
			double length =  e.Length();
			double overlap = (s1.Radius + s2.Radius) - (length);
			return overlap;
		}


		#region A_SLOW_PATH

		/// <summary>
		/// Signed distance, positive on the side the normal points to.
		/// </summary>
		static float dist_point_plane(Vector3 p, Microsoft.Xna.Framework.Plane plane)
		{
			return plane.D + Vector3.Dot(plane.Normal, p);
		}


		/// <summary>
		/// Exchanges momentum along the line of centers with restitution 1, weighted by the two
		/// masses. Any remaining overlap is split in proportion to each sphere's speed: speeds 3
		/// and 1 move them 0.75 and 0.25 of it, after the overlap is scaled by 10. Two spheres at
		/// rest have no speeds to split it by and stay where they are.
		/// </summary>
		static bool reflect_spheres(ref BoundingSphere s1, ref BoundingSphere s2, float m1, float m2, ref Vector3 v1, ref Vector3 v2)
		{
			Vector3 n = s2.Center - s1.Center;
			n.Normalize();

			Vector3 V = v1 - v2;

			float normalSpeed = Vector3.Dot(V, n);
			float e = 1f;

			Vector3 vv1 = v1 - (m2 * normalSpeed / (m1 + m2) * (1 + e)) * n;
			Vector3 vv2 = v2 + (m1 * normalSpeed / (m1 + m2) * (1 + e)) * n;
			double overlap = calc_overlap(ref s1, ref s2);
			double sum = v1.Length() + v2.Length();

		   	// pushout if there's overlap
			if(overlap > 0 && sum > 0)
			{
				// share the problem

				double r_v1 = v1.Length()/sum;
				double r_v2 = v2.Length()/sum;

				overlap *= 10.0;

				s2.Center	+= n *(float)(overlap *  r_v2);
				s1.Center	-= n * (float)(overlap * r_v1);
			}
			calc_overlap(ref s1, ref s2);		

			v1 = vv1;
			v2 = vv2;
			return true;
		}	

		#endregion A_SLOW_PATH

		#region DYNAMIC_VS_DYNAMIC

		/// <summary>
		/// ProcessOneMove has already advanced the source a full step, and the target if it came
		/// earlier in the list, so both are rewound to where they stood at the frame's start. If
		/// the hit time lambda lies in [0, dt], both move to just before
		/// contact and exchange momentum along the center-to-center line. Each is then scaled by
		/// its own elasticity and moved for the rest of the step, with a 1.05 factor. Otherwise
		/// both stay at LastPosition.
		/// </summary>
		public bool DynamicAABB_DynamicAABB( float dt, ICollidable c1 , ICollidable c2 )
		{
			float lambda1, lambda2;
			

			// shortcuts to items that we need
			BoundingBox source = ( (Aabb) c1.CollisionShape ).xnaBoundingBox ;
			BoundingBox target = ( (Aabb) c2.CollisionShape ).xnaBoundingBox ;
			IPhysical physical_source = (IPhysical) c1;
			IPhysical physical_target = (IPhysical) c2;

			// initialize variables
			Vector3 sourceVelocity = physical_source.Velocity;
			Vector3 targetVelocity = physical_target.Velocity;

			// A target not yet moved this frame starts from where it stands.
			if (physical_target.Flag == 0)
				physical_target.LastPosition = physical_target.Position;
			physical_source.Position = physical_source.LastPosition;
			physical_target.Position = physical_target.LastPosition;
			float mass1 = physical_source.Mass;
			float mass2 = physical_target.Mass;

			int collType = Math.IntersectMovingAABBAABB( source , target , sourceVelocity , targetVelocity , out lambda1 , out lambda2);

			if( collType != Math.IntersectionType.NONE)
			{
				// the action is within the valid timeframe
				if( 0.0f <= lambda1 && lambda1 <= dt )
				{
					// push out the first			
					physical_source.Position  += (1 - epsilon) * lambda1 * sourceVelocity;
					physical_target.Position += (1 - epsilon) * lambda1 * targetVelocity;

					// find normal
					Vector3 normal = physical_target.Position - physical_source.Position ;
					normal.Normalize();

					// reflect the player source off the mofo
					Vector3 v = sourceVelocity - targetVelocity;
					float normalSpeed = Vector3.Dot(v , normal);
					float e	 = 1f;

					Vector3 newSourceVelocity =  sourceVelocity - (mass2 * normalSpeed / (mass1+mass2) * (1+e))*normal;
					Vector3 newTargetVelocity =targetVelocity + (mass1 * normalSpeed / (mass1+mass2) * (1+e))* normal;

					sourceVelocity = newSourceVelocity * physical_source.Elasticity;
					targetVelocity = newTargetVelocity * physical_target.Elasticity;



					// push out the second
					physical_source.Position += (1.05f) *(dt - lambda1) * sourceVelocity;
					physical_target.Position += (1.05f) * (dt - lambda1) * targetVelocity;

					physical_source.Velocity = sourceVelocity;
					physical_target.Velocity = targetVelocity;

					return true;
				}
			}

			return false;
		}

		#endregion DYNAMIC_VS_DYNAMIC

		#region DYNAMIC_VS_STATIC

		/// <summary>
		/// c1 is the moving box and c2 the static one; the static box is tested with zero velocity.
		/// Returns true for any intersection even when lambda falls outside [0, dt], in which case
		/// the body is left at LastPosition.
		/// </summary>
		public bool DynamicAABB_StaticAABB( float dt, ICollidable c1 , ICollidable c2 )
		{
			float lambda1, lambda2;

			// shortcuts to items that we need
			BoundingBox source = ( (Aabb) c2.CollisionShape ).xnaBoundingBox ;
			BoundingBox target = ( (Aabb) c1.CollisionShape ).xnaBoundingBox ;
			IPhysical physical = (IPhysical) c1;

			// initialize variables
			Vector3 velocity = physical.Velocity;
			physical.Position = physical.LastPosition;

			int collType = Math.IntersectMovingAABBAABB( source , target , 
				Vector3.Zero , velocity , out lambda1 , out lambda2);

			Vector3 normal;
			Math.GetNormalVector(source, physical.Position, out normal);

			if( collType != Math.IntersectionType.NONE)
			{
				// the action is within the valid timeframe
				if( 0.0f <= lambda1 && lambda1 <= dt )
				{
					// push out the first			
					physical.Position  += (1 - epsilon) * lambda1 * velocity;

					// calculate the ridiciulous velocity
					float pdotn = Vector3.Dot(normal , velocity);
					// Only velocity heading into the face is reflected, so a body already
					// separating keeps its velocity.
					if(pdotn < 0)
					{
						velocity -= (1.0f + physical.Elasticity) * pdotn * normal;
					}

					// push out the second
					physical.Position += (1.05f) *(dt - lambda1) * velocity;

					physical.Velocity = velocity;
				}

				physical.Position = physical.Position;

				return true;
			}

			return false;

		}

		/// <summary>
		/// Works in the box's frame: the box's velocity is subtracted from the sphere and the box
		/// is treated as static. Elasticity is forced to 1 for the call, then both velocities and
		/// the elasticity are restored. The box's own velocity is never changed by the hit.
		/// </summary>
		public bool DynamicSphere_DynamicAABB(float dt , ICollidable sphere , ICollidable aabb )
		{
			IPhysical box = (IPhysical) aabb;
			IPhysical sp = (IPhysical) sphere;
			Vector3 boxV = box.Velocity;

			float elasticityhold = sp.Elasticity;
			sp.Elasticity = 1;
			
			sp.Velocity -= boxV;
			box.Velocity = Vector3.Zero;
			bool ret = DynamicSphere_StaticAABB(dt , sphere , aabb);
			box.Velocity = boxV;

			sp.Velocity += boxV;
			sp.Elasticity = elasticityhold;
			return ret;
		}

		/// <summary>
		/// Starts the sphere from LastPosition, because Position already holds the advanced step.
		/// </summary>
		public bool DynamicSphere_StaticAABB( float dt , ICollidable sphere , ICollidable aabb )
		{

			BoundingBox _aabb	= ( ( Aabb ) aabb.CollisionShape ).xnaBoundingBox;
			IPhysical physical	= ( IPhysical ) sphere;
			BoundingSphere sph	= ( ( Sphere ) physical.CollisionShape ).xnaSphere;
			sph.Center			= physical.LastPosition;

			Vector3 vel			= physical.Velocity;

			float? lambda1;
			Vector3? normal;

			if( Math.IntersectMovingSphereAABB( sph , vel , _aabb , out lambda1 , out normal ) != Math.IntersectionType.NONE )
			{
				// lambda1 is nullable; a null value fails both comparisons, so no response
				// happens.
				if( 0.0f <= lambda1 && lambda1 <= dt )
				{
					lambda1 *= (1 - epsilon);
					physical.Position = physical.LastPosition + vel * lambda1.Value;
					sph.Center = physical.Position;

					Vector3 faceNormal;
					Math.GetNormalVector(_aabb, normal.Value, out faceNormal);

					float pdotn = Vector3.Dot(faceNormal , vel);
					vel -= (1f + physical.Elasticity) * pdotn * faceNormal;
					physical.Position = sph.Center;

					physical.Position +=  (dt - lambda1.Value) * vel;
					physical.Velocity = vel;
					return true;
				}


			}

			return false;
		}

		#endregion DYNAMIC VS STATIC

		/// <summary>
		/// Both spheres get Flag = 1, so Update's move loop skips the second one this frame instead
		/// of moving it again.
		/// </summary>
		public bool DynamicSphere_DynamicSphere(float dt , ICollidable a , ICollidable b)
		{
			IPhysical thing1 = (IPhysical) a;
			IPhysical thing2 = (IPhysical) b;
			Vector3 p1 = thing1.Velocity;
			Vector3 p2 = thing2.Velocity;

			BoundingSphere s1 = (( Sphere ) thing1.CollisionShape ).xnaSphere;
			BoundingSphere s2 = ((Sphere) thing2.CollisionShape).xnaSphere;

			// set the center to the target's last known position; a partner not yet moved this
			// frame starts from where it stands
			if (thing2.Flag == 0)
				thing2.LastPosition = thing2.Position;
			s1.Center = thing1.LastPosition;
			s2.Center = thing2.LastPosition;

			float? lambda;
			if( Math.TestMovingSphereSphere( s1 , s2 , p1 , p2 , out lambda) != Math.IntersectionType.NONE)
			{
				// Uses a strict < dt here, unlike the other handlers.
				if( 0 <= lambda && lambda < dt)
				{
					lambda = (float)lambda * (1 - epsilon);

					s1.Center += p1 * (float) lambda;
					s2.Center += p2 * (float) lambda;

					reflect_spheres(ref s1, ref s2, thing1.Mass, thing2.Mass, ref p1, ref p2);

					// multiply elasticity because reflect_spheres is a replicated xna physics model
					p1 *= thing1.Elasticity;
					p2 *= thing2.Elasticity;

					thing1.Velocity = p1;
					thing2.Velocity = p2;

					s1.Center += (dt - (float) lambda ) * p1;
					s2.Center +=(dt - (float) lambda) *p2;

					thing1.Position = s1.Center;
					thing2.Position = s2.Center;

					thing1.Flag = 1;
					thing2.Flag = 1;
					return true;
				}
			}
			return false;
		}

		#region DYNAMIC_VS_CAVEMEN
		// caveman collidables.. their shape is defined by something besides position.. 
		// therefore, there are relatively extraneous translations

		public bool DynamicAABB_StaticPlane( float dt, ICollidable box , ICollidable plane )
		{
			IPhysical _physical = (IPhysical) box;
			Aabb dd = (Aabb) box.CollisionShape;
			BoundingSphere _sphere = (( _physical as Actor).BoundingSphere);
			Plane _plane = (Plane) plane.CollisionShape;
			float? lambda;
			Vector3 vel = _physical.Velocity;
			Vector3? normal;

			_sphere.Center = _physical.LastPosition;
			if( Physics.Math.IntersectMovingSpherePlane(_sphere, vel ,_plane.xnaPlane , out lambda , out normal) == Math.IntersectionType.PLANAR )
			{
				if(0f <= lambda && lambda <= dt)
				{
					#region VV_SLOW

					lambda *= (1 - epsilon);
					_sphere.Center = _physical.LastPosition + lambda.Value * vel;
					// project
					reflect_sphere_plane(ref _sphere , ref _plane , _physical.Elasticity, ref vel);

	
					_physical.Position = _sphere.Center;

					_physical.Velocity = vel;
					_physical.Position = _physical.Position + vel * (dt - ((float)lambda)) ;
					return true;

				#endregion
				}
				}

			return false;
		}

		public bool DynamicSphere_StaticPlane( float dt , ICollidable sphere , ICollidable plane )
		{
			BoundingSphere _sphere = ((Sphere)sphere.CollisionShape).xnaSphere;
			IPhysical _physical = (IPhysical)sphere;
			Plane _plane = (Plane) plane.CollisionShape;
			float? lambda;
			Vector3 vel = _physical.Velocity;
			Vector3? normal;

			_sphere.Center = _physical.LastPosition;
			if( Physics.Math.IntersectMovingSpherePlane(_sphere, vel ,_plane.xnaPlane , out lambda , out normal) == Math.IntersectionType.PLANAR )
			{
				if(0f <= lambda && lambda <= dt)
				{
					#region VV_SLOW

					// push out
					lambda *= (1 - epsilon);
					_sphere.Center = _physical.LastPosition + lambda.Value * vel;
					// project
					reflect_sphere_plane(ref _sphere , ref _plane , _physical.Elasticity, ref vel);

					// push the rest
					_physical.Position = _sphere.Center;


					_physical.Velocity = vel;
					_physical.Position = _physical.Position + vel * (dt - ((float)lambda)) ;
					return true;

					#endregion
				}
				}

			return false;
		}

		#endregion DYN_VS_CAVEMEN

		#endregion DYNAMIC VS STATIC

		#endregion COLLISION HANDLERS/TESTS CONSTANTS

		#region Lists Storeage & Operations

		// lists
		List<IPhysical>			physicalList = new List<IPhysical>();
		List<ICollidable>		collidableList = new List<ICollidable>();
		/// <summary>
		/// Reused by every Gather call; its sphere is overwritten each time.
		/// </summary>
		Sphere cachedSphere = new Sphere();

		/// <summary>
		/// A handler receives its arguments in the order it was registered. Both InertDynamicSphere
		/// entries reuse the plain sphere handlers.
		/// </summary>
		public PhysicsManager( )
		{
			#region REGISTER COLLISION TEST AND HANDLERS HERE

			#region REGISTER COLLISION TEST
			RegisterCollisionTest ( ShapeType.AABB, ShapeType.AABB, CollisionTests.BoxIntersectsBox );
			RegisterCollisionTest ( ShapeType.Sphere, ShapeType.AABB, CollisionTests.SphereIntersectsBox );
			RegisterCollisionTest ( ShapeType.Sphere, ShapeType.Sphere, CollisionTests.SphereIntersectsSphere );
			RegisterCollisionTest ( ShapeType.Sphere, ShapeType.Plane, CollisionTests.SphereIntersectsPlane );
			RegisterCollisionTest ( ShapeType.Plane, ShapeType.AABB, CollisionTests.PlaneIntersectsBox );
			RegisterCollisionTest( ShapeType.Segment , ShapeType.AABB , CollisionTests.SegmentIntersectsBox);
			#endregion

			#region REGISTER COLLISION HANDLERS

				RegisterCollisionHandler( CollidableType.DynamicSphere , CollidableType.StaticPlane , DynamicSphere_StaticPlane );
				RegisterCollisionHandler( CollidableType.DynamicSphere , CollidableType.DynamicSphere , DynamicSphere_DynamicSphere );

				RegisterCollisionHandler( CollidableType.DynamicSphere , CollidableType.StaticAABB , DynamicSphere_StaticAABB);
				RegisterCollisionHandler( CollidableType.DynamicSphere , CollidableType.DynamicAABB , DynamicSphere_DynamicAABB);
				RegisterCollisionHandler( CollidableType.DynamicAABB , CollidableType.DynamicAABB  , DynamicAABB_DynamicAABB);


				RegisterCollisionHandler( CollidableType.DynamicAABB , CollidableType.StaticAABB, DynamicAABB_StaticAABB );

				RegisterCollisionHandler( CollidableType.DynamicAABB , CollidableType.StaticPlane , DynamicAABB_StaticPlane );

				RegisterCollisionHandler( CollidableType.InertDynamicSphere , CollidableType.StaticPlane , DynamicSphere_StaticPlane );
				RegisterCollisionHandler( CollidableType.InertDynamicSphere , CollidableType.StaticAABB , DynamicSphere_StaticAABB);

			#endregion 

			#endregion
		}

		public void Flush()
		{
			physicalList.Clear();
			collidableList.Clear();
		}

		/// <summary>
		/// Damages every IDamageable actor inside the sphere unless a Structure lies on the line
		/// from the center to the actor. A DeStructure in that spot does not block. Only the first
		/// structure the ray search returns is considered.
		/// </summary>
		public void DamageBySphere( BoundingSphere sphere , Solroto.Gameplay.DamageType type , int damage )
		{
			IList<Actor> actors = this.Gather<Actor>( sphere );

			foreach( Actor thing in actors)
			{
				if((thing as Solroto.Gameplay.IDamageable) != null && 
					(this.AnyWhatBetweenTheseTwoPoints<Solroto.Gameplay.Structure>(sphere.Center , thing.Position , thing ) == null ||
					this.AnyWhatBetweenTheseTwoPoints<Solroto.Gameplay.Structure>(sphere.Center , thing.Position , thing ) is Solroto.Gameplay.DeStructure))

				{
					Solroto.Gameplay.IDamageable damageable = ( thing as  Solroto.Gameplay.IDamageable );
					damageable.Damage( damage , type );
				}
			}
		}
		#endregion

		#region Processing operations
		/// <summary>
		/// Applies gravity and friction to an object's velocity.
		/// </summary>
		/// <param name="thing">The object to update</param>
		/// <param name="dt">The time step</param>
		public static void GenericPhysicsUpdate( IPhysical thing , float dt )
		{
			// Friction is proportional to velocity. Gravity is multiplied by mass and later
			// divided by it, so its acceleration does not depend on mass. Friction 0.5, mass 2,
			// v.X = 4 and dt = 0.1 give v.X = 3.9.
			Vector3 friction = - thing.Friction * thing.Velocity;
			Vector3 gravity =(thing).Mass  * (thing).Gravity * Vector3.Up;
			Vector3 acceleration = gravity + friction;

			thing.Velocity = thing.Velocity + dt * acceleration / thing.Mass;
		}

		private string errormessage(object thing)
		{
			return "check yo self fool: " + thing.ToString() + " is in a bad location";
		}

		/// <summary>
		/// Processes collisions and movement for one item.
		/// </summary>
		/// <param name="thing">Our item to process</param>
		/// <param name="dt">The time step</param>
		public void ProcessOneMove( IPhysical thing , float dt)
		{
			// actually no point in doing this if it's not really going anywhere.
			if ( dt < 0.00000125f )
				return;

			// Handlers rewind to LastPosition, so it must be saved before the advance.
			thing.LastPosition	= thing.Position;
			thing.Position		+= (dt) * thing.Velocity ;

			IList<ICollidable> potentialTargets = this.GetCollisions( thing );
			// OnCollision fires for every overlap, even when no handler exists or the handler
			// returns false.
			foreach( ICollidable target in potentialTargets )
			{
				HandleCollision( dt , thing , target );
				target.OnCollision( thing );
				thing.OnCollision( target );
			}
		}

		/// <summary>
		/// Processes everything.
		/// </summary>
		/// <param name="gameTime">The game time.</param>
		public void Update(GameTime gameTime)
		{
			
			if(Freeze)
			{
				return;
			}
			float dt = (float) gameTime.ElapsedGameTime.TotalSeconds;

			// Every body gets its forces before any body moves.
			for( int i = 0; i < physicalList.Count; ++i)
			{
				physicalList[i].Flag = 0;
				GenericPhysicsUpdate( physicalList[i] , dt );
			}

			for( int i = 0; i < physicalList.Count; ++i)
			{
				// A body already moved as a sphere-sphere partner has Flag = 1 and is skipped.
				if(physicalList[i].Flag == 0)
				{

					physicalList[i].Flag = 1;
					ProcessOneMove( physicalList[i] , dt );
				}
			}

			// Keeps all non-bullet bodies on the Z = 0 plane, both in position and in velocity.
			for( int i = 0; i < physicalList.Count; ++i)
			{
				IPhysical p = physicalList[i];
				if(!( p is Solroto.Gameplay.Bullet))
				{
					Vector3 v = p.Velocity;
					Vector3 pos = p.Position;
					v.Z = 0f;
					pos.Z = 0f;
					p.Velocity = v; 
					p.Position = pos;
				}

			}
		}

		#endregion

		#region Storage functions
		/// <summary>
		/// Inserts an object into our process manager. Objects that are neither
		/// collidable nor physical are ignored.
		/// </summary>
		/// <param name="thing">Our object</param>
		public void InsertObject( object thing )
		{
			var p = thing as IPhysical;
			if( p != null )
				physicalList.Add( p );

			var coll = thing as ICollidable;
			if( coll != null )
				collidableList.Add( coll );
		}

		/// <summary>
		/// Excludes thing itself from the results.
		/// </summary>
		public IList<ICollidable> GetCollisions( ICollidable thing )
		{
			List<ICollidable> collidables = new List<ICollidable>();
			foreach( ICollidable other in collidableList )
			{
				if( other != thing && TestCollision( other.CollisionShape , thing.CollisionShape ) )
					collidables.Add( other );
			}
			return collidables.AsReadOnly();
		}

		

		public IList<T> Gather<T> ( BoundingSphere sphere) where T : class
		{
			cachedSphere.xnaSphere = sphere;
			var collisions = GetCollisions( cachedSphere );

			List<T> ret = new List<T> ();

			for( int i = 0; i < collisions.Count; ++i )
			{
				T match = collisions[i] as T;
				if(match != null)
					ret.Add( match );
			}

			return ret.AsReadOnly();

		}

		/// <summary>
		/// Returns the first T in list order whose box the ray hits within the distance from a to
		/// b, not the nearest one. Every collidable of type T must have an Aabb shape because of
		/// the cast.
		/// </summary>
		public T AnyWhatBetweenTheseTwoPoints<T>( Vector3 a , Vector3 b , Actor skip ) where T : class
		{
			Vector3 direction = b - a;
			float maxlength = direction.Length();
			direction /= maxlength;
			Ray r = new Ray( a , direction);

			foreach( ICollidable t in collidableList )
			{
				if(t != skip && t is T)
				{
				Aabb box = (Aabb) t.CollisionShape;
				float? distance = box.xnaBoundingBox.Intersects(r);
				if(distance != null && 0 <= (float)distance && (float) distance <=  maxlength )
				{

						return t as T;
				}
				}
			}
			return default(T);
		}

		public IList<ICollidable> Gather( BoundingSphere sphere)
		{
			cachedSphere.xnaSphere = sphere;
			return GetCollisions( cachedSphere );

		}

		/// <summary>
		/// Gets all the collisions of a particular type.
		/// </summary>
		/// <typeparam name="T">The type to collect</typeparam>
		/// <param name="shape">The shape to test against</param>
		/// <returns>Returns a list of said type</returns>
		public IList<T> GetCollisions<T>( Shape shape ) where T: class
		{
			IList<ICollidable> collidables = GetCollisions( shape );

			List<T> found = new List<T>();
			for( int i = 0; i < collidables.Count; ++i)
			{
				T match = collidables[i] as T;
				if(match != null)
					found.Add( match );
			}
			return found.AsReadOnly();
		}
		/// <summary>
		/// Determines if a shape collides with anything that we're registered
		/// with.
		/// </summary>
		/// <param name="shape">Our shape</param>
		/// <returns>A list of stuff that overlaps with the shape</returns>
		public IList<ICollidable> GetCollisions( Shape thing )
		{
			List<ICollidable> collidables = new List<ICollidable>();
			for( int i = 0; i < collidableList.Count; ++i)
			{
				ICollidable collidable = collidableList [i ];
				if( TestCollision( collidable.CollisionShape, thing ) )
					collidables.Add( collidable );
			}
			return collidables.AsReadOnly();
		}

		/// <summary>
		/// Removes an object from our process manager.
		/// </summary>
		/// <param name="thing">Our object</param>
		public void RemoveObject( object thing )
		{
			var caveman = thing as ICollidable;
			var p = thing as IPhysical;
			if( caveman != null )
				collidableList.Remove( caveman );

			if( physicalList != null )
				physicalList.Remove( p );
		}
		#endregion

		#region Collision tests/handler registers and functions
		/// <summary>
		/// If only the reversed order is registered, the shapes are swapped so the test sees them
		/// in its registered order.
		/// </summary>
		public static bool TestCollision (Shape shape1, Shape shape2)
		{	
			sbyte shape1index = (sbyte) shape1.Type;
			sbyte shape2index = (sbyte) shape2.Type;
			if( collisionTests[ shape1index , shape2index ] != null)
			{
				return collisionTests[ shape1index , shape2index ]( shape1, shape2 );
			}
			else if( collisionTests[ shape2index , shape1index ] != null )
			{
				return collisionTests[ shape2index , shape1index ]( shape2, shape1);
			}
			else
				return false;

		}

		private bool HandleCollision( float dt , ICollidable a , ICollidable b)
		{
			sbyte index1 = (sbyte)a.CollidableType();
			sbyte index2 = (sbyte)b.CollidableType();
			if( collisionHandlers[ index1, index2 ] != null )
			{
				return collisionHandlers[ index1 , index2 ]( dt , a, b );
			}
			else if( collisionHandlers[ index2 ,index1 ] != null )
			{
				return collisionHandlers[ index2 ,index1 ]( dt , b, a );
			}
			else
				return false;
			
		}

		public void RegisterCollisionTest( ShapeType lhs , ShapeType rhs , CollisionTest test )
		{
			//        _rhs
			//       | AABB	Sphere	  Plane
			//  lhs	 |-------------------------------------------------------
			//  AABB |[AABB , AABB, ?    , ?						
			// Sphere|[?    , ?	 ,Sphere , ?
			// Plane |[?    , ?  , ?      , Plane (null, doesn't exist)


			// LHS is our first, RHS is our second

			collisionTests[ (sbyte) lhs , (sbyte) rhs] = test;

		}

		public void RegisterCollisionHandler( CollidableType lhs , CollidableType rhs , CollisionHandler handler )
		{
			//        _rhs
			//       | AABB	Sphere	  Plane
			//  lhs	 |-------------------------------------------------------
			//  AABB |[AABB , AABB, (?)  , ?						
			// Sphere|[AABB , AABB	 ,Sphere , (?)
			// Plane |[?    , (?)  , ?      , Plane (null, doesn't exist)

			collisionHandlers[ (sbyte) lhs , (sbyte) rhs ] = handler;
		}
		#endregion
	}
}
