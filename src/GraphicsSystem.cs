/*
 * Renders the scene from 41 numbered render queues of GraphicsObjects, held in a singleton that
 * InitGraphicsSystem must create before Instance is read. Objects are added to a queue by index
 * and removed through their own RenderQueue value. Draw walks the queues in a given order, and
 * within each queue it groups consecutive visible objects that share a renderable into one batch.
 * Named render targets and their depth buffers are kept in a dictionary, and SetRenderTarget binds
 * one of them, or the frame buffer when the name is null. Helpers also draw debug text, draw
 * full-viewport textures through an effect, and fill camera matrices into shader parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace MIRELIX
{
	/* This class is responsible for handling the rendering of the scene */
	public class GraphicsSystem
	{
		public const int DefaultRenderQueue = 9;
		public const int RenderQueueCount = 41;
		
		private static GraphicsSystem instance_;
		/// <summary>
		/// Trace.Assert fails if InitGraphicsSystem has not run yet.
		/// </summary>
		public static GraphicsSystem Instance { get { Trace.Assert(instance_ != null ); return instance_; } }
		
		private SortGraphicsObjectsByBatch sortGraphicsObjectsByBatch_ = new SortGraphicsObjectsByBatch();
		private List<List<GraphicsObject>> renderQueues_ = new List<List<GraphicsObject>>();
		/// <summary>
		/// The plain Draw overload draws the queues in this order, which starts as 0 to 40
		/// ascending; because the list is public, callers can reorder it or drop entries.
		/// </summary>
		public List<int> DefaultRenderQueueDrawSequence = new List<int>();
		
		private Dictionary<string, RenderTargetState> renderTargetStates_ = new Dictionary<string, RenderTargetState>();
		public RenderTargetState FrameBufferState = new RenderTargetState( "FrameBuffer" );
	
		private SpriteBatch spriteBatch_;
		private SpriteFont debugFont_;

		private GraphicsDevice graphics_;
		
		/// <summary>
		/// Creates one empty queue per index along with the matching default draw order, and also
		/// hands the content manager to Tanarec.Instance.Content.
		/// </summary>
		private GraphicsSystem( ContentManager content, GraphicsDevice graphics )
		{
			for( int i = 0; i < RenderQueueCount; i++ )
			{
				renderQueues_.Add( new List<GraphicsObject>() );
				DefaultRenderQueueDrawSequence.Add( i );
			}
			spriteBatch_ = new SpriteBatch( graphics );
			debugFont_ = content.Load<SpriteFont>( "Font/WolfsRain" );
			Tanarec.Instance.Content = content;

			graphics_ = graphics;
		}

		/// <summary>
		/// The index must be in range and the object must not already be in that queue. Removal
		/// later finds the object through go.RenderQueue, so that property has to equal the index
		/// given here.
		/// </summary>
		public void AddGraphicsObject( GraphicsObject go, int renderQueueIndex )
		{
			Trace.Assert( renderQueueIndex >= 0 && renderQueueIndex < RenderQueueCount );
			Trace.Assert( !renderQueues_[renderQueueIndex].Contains( go ) );
			
			renderQueues_[renderQueueIndex].Add( go );
		}
		
		public void CreateDepthStencilBuffer( string name, int width, int height, DepthFormat depthFormat )
		{
			CreateDepthStencilBuffer( name, width, height, depthFormat, MultiSampleType.None, 0 );
		}
		
		public void CreateDepthStencilBuffer( string name, int width, int height, DepthFormat depthFormat, MultiSampleType multiSampleType, int multiSampleQuality )
		{
			// The named render target must already exist. Any depth buffer it held is disposed and
			// replaced.
			Trace.Assert( renderTargetStates_.ContainsKey( name ) );
			if( renderTargetStates_[name].DepthStencilBuffer != null )
				renderTargetStates_[name].DepthStencilBuffer.Dispose();
			renderTargetStates_[name].DepthStencilBuffer = new DepthStencilBuffer( graphics_, width, height, depthFormat, multiSampleType, multiSampleQuality );
		}
		
		public RenderTargetState CreateRenderTarget( string name, int width, int height, SurfaceFormat surfaceFormat, RenderTargetUsage usage )
		{
			return CreateRenderTarget( name, width, height, surfaceFormat, MultiSampleType.None, 0, usage );
		}
		
		public RenderTargetState CreateRenderTarget( string name, int width, int height, SurfaceFormat surfaceFormat, MultiSampleType multiSampleType, int multiSampleQuality, RenderTargetUsage usage )
		{
			// Names must be unique, so a second call with the same name fails the assert. The
			// texture is created with a single mip level.
			Trace.Assert( !renderTargetStates_.ContainsKey( name ) );
			RenderTarget2D rt = new RenderTarget2D
				( graphics_, width, height, 1, surfaceFormat, multiSampleType, multiSampleQuality, usage );
			RenderTargetState rts = new RenderTargetState( name, rt );
			renderTargetStates_[name] = rts;
			
			return rts;
		}

		public void Draw( GraphicsDevice graphics, Camera camera, GameTime gameTime )
		{
			Draw( graphics, camera, gameTime, DefaultRenderQueueDrawSequence );
		}
		
		public void Draw( GraphicsDevice graphics, Camera camera, GameTime gameTime, List<int> renderQueueSequence )
		{	
			// Queues are drawn in the order they are listed; an index listed twice is drawn twice,
			// and an index left out is skipped.
			for( int i = 0; i < renderQueueSequence.Count; ++i )
			{
				DrawRenderQueue( graphics, camera, renderQueues_[ renderQueueSequence[i] ] );
			}
		}
		
		public void DrawDebugString(string text, Vector2 position, float scale, Color color)
		{
			// Each call opens and closes its own sprite batch, so every debug string is a separate
			// draw.
			spriteBatch_.Begin(SpriteBlendMode.AlphaBlend);

			spriteBatch_.DrawString(debugFont_, text.ToString(), position, color, 0, Vector2.Zero,
				scale, SpriteEffects.None, 0.5f);

			spriteBatch_.End();
		}

		/// <summary>
		/// Draws a single queue by index without the range assert; an out-of-range index throws
		/// from the list.
		/// </summary>
		public void Draw( GraphicsDevice graphics, Camera camera, int renderQueue )
		{
			DrawRenderQueue( graphics, camera, renderQueues_[renderQueue] );
		}

		private void DrawRenderQueue( GraphicsDevice graphics, Camera camera, List<GraphicsObject> renderQueue )
		{
			int renderMode = 0;		//Render All
			//Test for split-screen
			if (Global.PlayerControllerCount > 1)
				if (camera == Tanarec.Instance.mCamera)
					renderMode = 1;	//Render only Game visual
					

			IRenderable currentRenderable = null;
			
			// get first visible renderable
			foreach( GraphicsObject go in renderQueue )
			{
				if( go.Visible )
				{
					currentRenderable = go.GetRenderable();
					break;
				}
			}
			
			// When no object in the queue is visible, nothing is drawn.
			if( currentRenderable != null )
			{
				foreach( GraphicsObject go in renderQueue )
				{
					if( go.Visible )
					{
						// An object that shares the current renderable joins its batch; a
						// different renderable flushes the batch by drawing it and opens a new
						// one. Example: visible A(r1), B(r1), C(r2), D(r1) give three draws: r1
						// with A and B, then r2 with C, then r1 with D.
						if( currentRenderable == go.GetRenderable() )
						{
							currentRenderable.AddToBatch( go );
						}
						else
						{
							currentRenderable.Draw( graphics, camera );
							currentRenderable = go.GetRenderable();
							currentRenderable.AddToBatch( go );
						}
					}
				}
				
				// Flushes the last open batch.
				currentRenderable.Draw( graphics, camera );
			}
		}
		
		public void DrawRenderTarget( RenderTargetState renderTargetState, Effect effect )
		{
			DrawTexture( renderTargetState.RenderTarget.GetTexture(), effect );
		}
		
		public void DrawTexture( Texture2D texture, Effect effect )
		{
			// No blending, so the texture overwrites the target. Device state is not restored
			// afterwards. Immediate mode draws the sprite at once, inside the effect's pass.
			spriteBatch_.Begin( SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None );
			
			if( effect != null )
			{
				effect.Begin();
				effect.CurrentTechnique.Passes[0].Begin();
			}
			// The texture is stretched over the current viewport, and only the first pass of the
			// effect's current technique is applied.
			spriteBatch_.Draw( texture, new Rectangle(graphics_.Viewport.X, graphics_.Viewport.Y, graphics_.Viewport.Width, graphics_.Viewport.Height), Color.White );
			if( effect != null )
			{
				effect.CurrentTechnique.Passes[0].End();
				effect.End();
			}
			
			spriteBatch_.End();
		}

		public static void InitGraphicsSystem( ContentManager content, GraphicsDevice graphics )
		{
			instance_ = new GraphicsSystem( content, graphics );
		}
		
		public void PopulateAutoShaderParameters( ref Matrix world, Camera camera, AutoShaderParameters parameters )
		{
			// XNA matrices act on row vectors, so world is applied first, then view, then
			// projection.
			parameters.WorldViewProjection = world * camera.View * camera.Projection;
			parameters.World = world;
			
			// Fills in the camera-only matrices that both overloads share.
			PopulateAutoShaderParameters( camera, parameters );
		}
		
		public void PopulateAutoShaderParameters( Camera camera, AutoShaderParameters parameters )
		{
			parameters.ViewProjection = camera.View * camera.Projection;
			parameters.View = camera.View;
			parameters.Projection = camera.Projection;
		}

		public void RemoveGraphicsObject( GraphicsObject go )
		{
			// The object's RenderQueue must be a valid index, and the object must be present in
			// that queue.
			Trace.Assert( go.RenderQueue >= 0 && go.RenderQueue < RenderQueueCount );
			Trace.Assert( renderQueues_[go.RenderQueue].Contains( go ) );
			
			renderQueues_[go.RenderQueue].Remove( go );
		}
		
		public void SetRenderTarget( string name ) { SetRenderTarget( name, false, Color.White ); }
		public void SetRenderTarget( string name, bool clearRenderTarget, Color clearColor )
		{
			// A null name selects FrameBufferState instead of a named target.
			if( name == null )
			{
				SetRenderTargetState( FrameBufferState, clearRenderTarget, clearColor );
			}
			else
			{
				Trace.Assert( renderTargetStates_.ContainsKey( name ) );
				SetRenderTargetState( renderTargetStates_[name], clearRenderTarget, clearColor );
			}
		}
		
		public void SetRenderTargetState( RenderTargetState renderTargetState, bool clearRenderTarget, Color clearColor )
		{
			// Binds the target to slot 0 and swaps in its depth buffer, which may be null.
			graphics_.SetRenderTarget( 0, renderTargetState.RenderTarget );
			graphics_.DepthStencilBuffer = renderTargetState.DepthStencilBuffer;
			if( clearRenderTarget )
			{
				// When a depth buffer is bound, Clear(color) also resets depth and stencil;
				// without one, only the colour target is cleared, because there is no depth or
				// stencil buffer to clear.
				if( renderTargetState.DepthStencilBuffer != null )
				{
					graphics_.Clear( clearColor );
				}
				else
				{
					graphics_.Clear( ClearOptions.Target, clearColor, 1.0f, 0 );
				}
			}
		}
		
		public class SortGraphicsObjectsByBatch : IComparer<GraphicsObject>
		{
			/// <summary>
			/// Orders objects by the difference of their two hash codes, so equal hash codes
			/// compare as equal.
			/// </summary>
			public Int32 Compare(GraphicsObject lhs, GraphicsObject rhs)
			{
				return lhs.GetHashCode() - rhs.GetHashCode();
			}
		}
	}
}
