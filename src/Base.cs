/*
 * Manages a fortress squad that holds a fixed set of base components, each with a level count, and
 * turns those counts into slot usage, text descriptions, sprites and stat changes. Init names the
 * base, creates its resource pip sprites, registers one instance of each component and then adds a
 * first Construction and Resource level, so AddBaseComponent and GetBaseComponent rely on the
 * dictionary that Init fills. Update applies buffered damage and refreshes the pips every fifth
 * tick, and runs only components whose count is above zero. Terminate destroys every sprite the
 * base created before handing off to the squad teardown.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
namespace MIRELIX
{
    public class Base : Squad {
	    /// <summary>
	    /// Shared by all bases: the next index into the world's base name list, wrapped by Init so
	    /// names cycle once the list runs out.
	    /// </summary>
	    private static int usedbasenames = 0;

	    public int TotalSlots = 10;
	    public int OccupiedSlots = 0;

	    public LinkedList<GraphicsQuad> ComponentGraphics = new LinkedList<GraphicsQuad>();
	    private Dictionary<BaseComp, BaseComponent> ComponentList = new Dictionary<BaseComp, BaseComponent>();

	    private string SlotsDescription;
    	
        private GraphicsQuad[] ResourcePip = new GraphicsQuad[5];
	    /// <summary>
	    /// Reading this property also overwrites OccupiedSlots with the sum of all component
	    /// counts, so it can repair a drifted counter.
	    /// </summary>
	    public int RecountOccupiedSlots
	    {
		    get {
                int total = 0;
                foreach (KeyValuePair<BaseComp, BaseComponent> entry in ComponentList){
                    total+=entry.Value.Count;
                }
                OccupiedSlots = total;
                return total;
            }
	    }
	    public void UpdateSlotsDescription(){
		    // Rebuilt from scratch, one "Name Lv N" line per component with a count above zero; a
		    // Construction count of 1 gives a line ending "Lv 1".
		    SlotsDescription="";
		    foreach(KeyValuePair<BaseComp, BaseComponent> entry in ComponentList){
            	    BaseComponent comp = entry.Value;
            	    int amount = comp.Count;
            	    if(amount>0){
            		    SlotsDescription+=comp.ComponentName+" Lv "+amount+"\n";
            	    }
            }
	    }

	    public Base()
	    {
		    SquadGenre = SquadGenres.SQUAD_Base;
	    }

	    public override void Init(int genre, Vector3 position, int combatside, int allegiance){
		    // Reads the name at the current index before the increment; with three names the
		    // indices go 0, 1, 2, then wrap back to 0.
		    Name = (string)World.Instance.BaseNames[usedbasenames++];
		    usedbasenames%=World.Instance.BaseNames.Count;

		    for(int i = 0;i<5;i++){
                ResourcePip[i] = Tanarec.Instance.CreateGraphicsQuad("Test",2,2,3);
        		// Pips form a column 9 units to the side of the base, each one 2 units further
        		// along negative Z.
        		ResourcePip[i].Position = position + new Vector3(-9,0,-i*2);
        		ResourcePip[i].Visible = false;
            }
            base.Init(genre,position,combatside,allegiance);

		    selectednode.Position = Position;
		    DesignationInfo = Name.ToUpper()+": ";
		    DesignationInfo+="Fortress\n";

		    //Base Components
		    ComponentList.Add(BaseComp.COMPONENT_Resource, new Resource());
		    ComponentList.Add(BaseComp.COMPONENT_Radar, new Radar());
		    ComponentList.Add(BaseComp.COMPONENT_Turret, new Turret());
		    ComponentList.Add(BaseComp.COMPONENT_Shield, new Shield());
		    ComponentList.Add(BaseComp.COMPONENT_Construction, new Construction());
		    ComponentList.Add(BaseComp.COMPONENT_Repair, new Repair());
		    foreach(KeyValuePair<BaseComp, BaseComponent> entry in ComponentList)
		    {
			    BaseComponent comp = entry.Value;
			    comp.Parent = this;
		        comp.Init();
		    }
		    // These two calls leave Construction and Resource at level 1 and OccupiedSlots at 2,
		    // and also create their sprites at the current Position.
		    AddBaseComponent(BaseComp.COMPONENT_Construction);
		    AddBaseComponent(BaseComp.COMPONENT_Resource);

		    healthBarWidth = 0.015f;
		    Position = position;
	    }
        public Resource GetResourceSilos(){
            return (Resource)GetBaseComponent(BaseComp.COMPONENT_Resource);
	    }

	    public bool UseResource(int amount){
		    Resource NodeResources = (Resource)GetBaseComponent(BaseComp.COMPONENT_Resource);
		    if(NodeResources==null) return false;
		    // The check is strict, so a request equal to the whole supply is refused and nothing
		    // is deducted.
		    if(NodeResources.Supply > amount){
                NodeResources.Supply-=amount;
                return true;
            }
		    return false;
	    }

	    public void ShowHP(){
	    }

	    public void HideHP(){
	    }

        public override void GraphicalUpdate()
        {
            SquadFlag.Position = Position - Vector3.UnitZ * 5;
            Vector2 MinimapPosition = World.Instance.Map.WorldToMinimap(Position);
            SquadMinimapSymbol.SetScreenPosition(MinimapPosition.X, MinimapPosition.Y);

            for (int player = 0; player < Global.PlayerControllerCount; player++)
            {
                Description.SetScreenPositionsFromWorldPixelOffsets(Position, DescriptionOffsetX, 20f);
            }
        }

        public override void Update()
        {
	        // Damage accumulated in LastDamageTaken is applied only every fifth update count, then
	        // cleared.
	        if(Tanarec.Instance.UpdateCount%5==0){
	        	Life-=LastDamageTaken;
	        	LastDamageTaken=0;
        	    for(int i = 0; i<5; i++){
            	    // Pip i shows once supply passes 100*(i+1); with supply 250, pips 0 and 1 show
            	    // and 2 to 4 hide, and a supply exactly on a threshold leaves that pip as it
            	    // was.
            	    if(GetResourceSilos().Supply>(100*(i+1))){
            		    if(ResourcePip[i].Visible!=true)ResourcePip[i].Visible=true;
            	    }
            	    if(GetResourceSilos().Supply<(100*(i+1))){
            		    if(ResourcePip[i].Visible!=false)ResourcePip[i].Visible=false;
            	    }
          	    }
	        }
	        foreach(KeyValuePair<BaseComp, BaseComponent> entry in ComponentList)
	        {
	    	    BaseComponent comp = entry.Value;
	    	    // Components at level zero are registered but inert.
	    	    if(comp.Count>0){
	    		    comp.Update();
	    	    }
	        }
        }

        public override void Terminate() {
            for(int i = 0;i<5;i++){
                Tanarec.Instance.DestroyGraphicsQuad(ResourcePip[i]);
            }
            foreach(GraphicsQuad quad in ComponentGraphics){
        		Tanarec.Instance.DestroyGraphicsQuad(quad);
        	}
        	// Clearing both collections after the sprites are destroyed leaves no stale quads or
        	// components behind for later calls.
        	ComponentGraphics.Clear();
        	ComponentList.Clear();
        	base.Terminate();
        }

        public string GetComponentsDescription() {
        	string ReturnString = "";
        	foreach(KeyValuePair<BaseComp, BaseComponent> entry in ComponentList)
		    {
			    BaseComponent comp = entry.Value;
	    	    if(comp.Count>0){
				    string str = comp.GetDisplayInfo();
				    if(str!=""){
				    	ReturnString+=str+"\n";
				    }
	    	    }
		    }
        	return ReturnString;
        }

        public override String GetDisplayInfo()
	    {
	          String info = DesignationInfo;
	          info += "HP: " + Life + "/" + MaxLife + ", ";
	          info += "NRG: " + Energy + "/" + MaxEnergy + "\n";
	          info += "Capacity: " + OccupiedSlots + "/" + TotalSlots + "\n";
	          info += GetComponentsDescription();
	          return info;
	    }

        public void AddBaseComponent( BaseComp ComponentType ){
        	GraphicsQuad quad = null;
            switch(ComponentType){
                case BaseComp.COMPONENT_Resource:
	            	quad = Tanarec.Instance.CreateGraphicsQuad("BaseSilo");
                    break;
                case BaseComp.COMPONENT_Radar:
	            	quad = Tanarec.Instance.CreateGraphicsQuad("BaseTower");
                    break;
                case BaseComp.COMPONENT_Turret:
	            	quad = Tanarec.Instance.CreateGraphicsQuad("BaseTurret");
                    break;
                case BaseComp.COMPONENT_Shield:
	            	// Each shield level multiplies current and maximum life by 4, so two shields
	            	// give 16 times the life.
	            	Life*=4;
	            	MaxLife*=4;
	            	quad = Tanarec.Instance.CreateGraphicsQuad("BaseWall");
	                break;
	            case BaseComp.COMPONENT_Construction:
	            	quad = Tanarec.Instance.CreateGraphicsQuad("BaseRepair");
                    break;
		        case BaseComp.COMPONENT_Repair:
	            	quad = Tanarec.Instance.CreateGraphicsQuad("BaseBarracks");
		            break;
            }
		    if(quad!=null){
		    	ComponentGraphics.AddLast(quad);
		    	quad.Position = Position;
		    }
            // The sprite is created even when the component is not registered; only the count,
            // slot and description updates are skipped.
            BaseComponent comp = GetBaseComponent(ComponentType);
            if(comp==null)return;
            comp.Count++;
            OccupiedSlots++;
            UpdateSlotsDescription();
        }
        
        public void RemoveBaseComponent( BaseComp ComponentType ){
        	switch(ComponentType){
	            case BaseComp.COMPONENT_Shield:
	            	// Removing a shield divides Life and MaxLife by 4, undoing AddBaseComponent.
	            	Life/=4; //concsitency lol
	            	MaxLife/=4;
	                break;
            }
        	
            BaseComponent comp = GetBaseComponent(ComponentType);
            if(comp==null)return;
            // No lower bound is enforced here, so callers decide whether a level exists to remove.
            comp.Count--;
            OccupiedSlots--;
            UpdateSlotsDescription();
        }

        public BaseComponent GetBaseComponent( BaseComp ComponentType ){
            try
            {
				// The dictionary indexer throws for a missing key; the catch turns that into a
				// null that callers check.
				return ComponentList[ComponentType];
			}
			catch(Exception)
			{
				return null;
			}
        }
    }
}
