using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
    /// <summary>
    /// Class which integrates into the graphics system. Any class that then "is a" GraphicsObject
    /// and inherites from it, gets treated as if it were a 3d model. That means, it gets asked to draw
    /// once a frame from within the graphics system, and gets a slot in the renderqueue, as well as a World
    /// matrix to determine it's true location.
    /// </summary>
    public class GraphicsObject : IRenderable
    {
        /// <summary>
        /// Moving to another queue removes and re-adds the object in GraphicsSystem; assigning the
        /// current value does nothing. Change the queue through this property, not renderQueue_, or
        /// the registration falls out of step.
        /// </summary>
        public int RenderQueue 
        {
            get { return renderQueue_; } 
            set 
            {
                if(value != renderQueue_)
                {
                    GraphicsSystem.Instance.RemoveGraphicsObject(this);
                    renderQueue_ = value;
                    GraphicsSystem.Instance.AddGraphicsObject(this, renderQueue_);
                }
            }
        }
        public Matrix World = Matrix.Identity;
        public bool Visible = true;
        public int VisibilityToCameras = 2;
        /// <summary>
        /// Queue used by the parameterless constructor.
        /// </summary>
        protected int renderQueue_ = GraphicsSystem.DefaultRenderQueue;

        /// <summary>
        /// Each object that inherits from GraphicsObject sets itself up to recieve render events this way
        /// </summary>
        public GraphicsObject()
        {
            // Construction registers the object, so GraphicsSystem.Instance must be ready before
            // any GraphicsObject is created.
            GraphicsSystem.Instance.AddGraphicsObject(this, renderQueue_);
        }

        /// <summary>
        /// Each object that inherits from GraphicsObject sets itself up to recieve render events this way.
        /// Can also specify a specific render queue id
        /// </summary>
        public GraphicsObject(int renderQueue)
        {
            // Assigned before registering so the object goes straight into the requested queue.
            renderQueue_ = renderQueue;
            GraphicsSystem.Instance.AddGraphicsObject(this, renderQueue_);
        }

        /// <summary>
        /// Appends anything to the current batch processing.
        /// </summary>
        public virtual void AddToBatch(GraphicsObject renderable)
        {
        }

        /// <summary>
        /// Will be called by the render system once per frame
        /// </summary>
        public virtual void Draw(GraphicsDevice graphics, Camera camera)
        {
        }

        /// <summary>
        /// This is an old hack for when batch processing was iffy. the worry was,
        /// when the system removes items, because they're not made yet, something might ask this item if 
        /// we're a batch processing solution, in which case whatever batch a new one was added to, might
        /// not exist, as the first one was removed, despite this object existing still. Which is true
        /// Since we are still batch rendering the sprites etc.
        /// </summary>
        public virtual IRenderable GetRenderable()
        {
            return this;
        }
    }

    /// <summary>
    /// An example of how to make an object appear in the renderingqueue.
    /// </summary>
    public class FOWGraphicsObject : GraphicsObject
    {
        private RenderTargetState fogOfWar_;
        private Effect fowEffect_;

        private Color clearColor_;
        private bool clearRendertarget_;
        /// <summary>
        /// Uses the base constructor, so it sits in queue 9. The target and depth buffer take the
        /// viewport size once, here; Tanarec.Instance must already hold that viewport.
        /// </summary>
        public FOWGraphicsObject(Microsoft.Xna.Framework.Content.ContentManager content, string name, Color clearColor, bool clearRendertarget)
        {
            clearColor_ = clearColor;
            clearRendertarget_ = clearRendertarget;

            fogOfWar_ = GraphicsSystem.Instance.CreateRenderTarget(name,
                Tanarec.Instance.mViewport.Width,
                Tanarec.Instance.mViewport.Height, SurfaceFormat.Color, RenderTargetUsage.DiscardContents);
            
            GraphicsSystem.Instance.CreateDepthStencilBuffer(name, Tanarec.Instance.mViewport.Width, Tanarec.Instance.mViewport.Height, DepthFormat.Depth16);
            fowEffect_ = content.Load<Effect>("FOW/fog_of_war_effect");
        }

        /// <summary>
        /// refreshes the fog of war view
        /// </summary>
        public void DrawFog(GraphicsDevice graphics)
        {
            // When hidden, the target keeps whatever it last held.
            if (Visible)
            {
                //draw the world to new rendertarget
                GraphicsSystem.Instance.SetRenderTargetState(fogOfWar_, clearRendertarget_, clearColor_);
                GraphicsSystem.Instance.Draw(graphics, Tanarec.Instance.mCamera, 38);
                GraphicsSystem.Instance.SetRenderTarget(null);
            }
        }

        /// <summary>
        /// The actual printing of the fog, on top to the scene.
        /// </summary>
        public override void Draw(GraphicsDevice graphics, Camera camera)
        {
            base.Draw(graphics, camera);
            // Overlays the target through fowEffect_; DrawFog must run earlier in the frame for
            // the fog to be current.
            GraphicsSystem.Instance.DrawRenderTarget(fogOfWar_, fowEffect_);
        }
    }
}
