using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuaviRio.Special;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;

namespace QuaviRio.Modification
{
    /// <summary>
    /// Modifier agents translate the user's intent (which tool is to be used on which work piece
    /// at the moment?) along with the modifier parameters into the resulting mesh.
    /// 
    /// ----------------------------------
    /// On adding new modifier agents
    /// ----------------------------------
    /// 
    /// 1. On adding a new modifier agent, just create the form.
    /// 2. Give the form the [ModifierAgent] attribute.
    /// 3. Implement the APIs of IModifierAgent.
    /// 
    /// ----------------------------------
    /// Translations
    /// ----------------------------------
    /// 
    /// Modifier agents are the glue between the user's intent (which modifier with which settings)
    /// and the ultimately resulting mesh. Once a modifier was applied, its effect - the new
    /// mesh - is remembered.
    /// </summary>
    public static class ModifierAgents
    {
        private static readonly Dictionary<Type, string> _displayNames;
        private static readonly Dictionary<Type, string> _names;
        private static readonly Dictionary<string, Type> _agentsByName;
        private static readonly Dictionary<Type, IModifierAgent> _agents;

        /// <summary>
        /// The static constructor collects all types that implement IModifierAgent.
        /// Each of them must be marked with ModifierAgentAttribute.
        /// </summary>
        static ModifierAgents()
        {
            // Display names come from the resources of ModifierAgents under the key of the agent's
            // serialized name plus "Name". A missing key gives a null display name, not the "in:"
            // fallback of GetDisplayName.
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ModifierAgents));

            _agents = new Dictionary<Type, IModifierAgent>();

            var inErrorMsg = typeof(ModifierAgentAttribute);

            // Dynamically search for all classes that implement IModifierAgent...

            var assembly = typeof(Deformation).GetTypeInfo().Assembly;
            var modifierAgentType = typeof(IModifierAgent);
            // Every type in the assembly that can be assigned to IModifierAgent counts, abstract
            // classes and derived interfaces included, so each of them needs the attribute or the
            // type initializer throws.
            var agentTypes = assembly.GetTypes().Where(a => a != modifierAgentType && modifierAgentType.IsAssignableFrom(a)).ToArray();

            _names = new Dictionary<Type, string>();
            _agentsByName = new Dictionary<string, Type>();
            _displayNames = new Dictionary<Type, string>();

            foreach (var a in agentTypes)
            {
                var attribute = a.GetCustomAttribute<ModifierAgentAttribute>();
                if (attribute == null)
                {
                    // Throwing here fails the static constructor, so every later use of
                    // ModifierAgents raises TypeInitializationException.
                    throw new InvalidOperationException($"Each class that inherits from {a} must be marked with attribute {inErrorMsg}.");
                }
                // Finally, map the agent type to the serialized type name.

                _names.Add(a, attribute.Name);
                // Names and alternative names share one dictionary, so a name used twice by any
                // two agents, or by one agent twice, throws on Add during type initialization.
                _agentsByName.Add(attribute.Name, a);
                _displayNames.Add(a, resources.GetString(attribute.Name + "Name"));


                if (attribute.AlternativeNames != null)
                    foreach (var name in attribute.AlternativeNames)
                    {
                        // Alternative names only resolve a type when reading saved data; GetName
                        // always returns the primary name, so data written again uses it.
                        _agentsByName.Add(name, a);
                    }
            }
        }

        public static void Test()
        {
        }

        public static string GetDisplayName(Type agentType)
        {
            string name;
            if (!_displayNames.TryGetValue(agentType, out name))
                return "in:" + agentType.Name;
            return name;
        }

        public static string GetName(Type agentType)
        {
            string name;
            if (!_names.TryGetValue(agentType, out name))
                return agentType.Name;
            return name;
        }

        /// <summary>
        /// The agent's short name is its serialized name, which also names its presets folder.
        /// </summary>
        public static string GetShortName(Type agentType)
        {
            return GetName(agentType);
        }

        /// <summary>
        /// To find the modifier agents class (realized by forms) in the intrinsic data of 
        /// the modifiers in use.
        /// </summary>
        /// <param name="serializedName"></param>
        /// <returns></returns>
        public static Type GetAgentType(string serializedName)
        {
            // Throws KeyNotFoundException for an unknown name, unlike GetAgentTypeFromFolderName,
            // which returns null.
            return _agentsByName[serializedName];
        }

        public static Type GetAgentTypeFromFolderName(string folderName)
        {
            // The folder name must end in "_presets" and be at least that long, or Substring
            // throws; the suffix itself is not checked. For example "Expand_presets" gives
            // "Expand".
            var agent = folderName.Substring(0, folderName.Length - "_presets".Length);
            Type t;
            if (!_agentsByName.TryGetValue(agent, out t))
                return null;
            return t;
        }

        public static string GetAgentNameFromFolderName(string folderName)
        {
            var agent = folderName.Substring(0, folderName.Length - "_presets".Length);
            return agent;
        }


        /// <summary>
        /// returns but creates if neccessary the agent form (that is, singleton).
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IModifierAgent GetAgent(Type type)
        {
            IModifierAgent agent;
            if (!_agents.TryGetValue(type, out agent))
            {
                // The type needs a public parameterless constructor. One instance per type is
                // shared by all Modifiers of that type, so their calls go to the same agent.
                agent = (IModifierAgent)Activator.CreateInstance(type);
                // Only Forms get the positioning handler; agents that are not Forms are cached
                // without it.
                if (agent is Form form)
                {
                    // By default, Forms are centered. That doesn't mean that they appear on the center of the window.
                    form.StartPosition = FormStartPosition.Manual;
                    // The handler removes itself on the first visibility change, so the form is
                    // placed only when first shown and keeps any position the user gives it later.
                    form.VisibleChanged += modifierAgent_VisibleChanged;
                }
                _agents.Add(type, agent);
            }
            return agent;
        }

        /// <summary>
        /// Sets a new position, because it has problems with the 120% DPI mode.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private static void modifierAgent_VisibleChanged(object a, EventArgs b)
        {
            var form = (Form)a;

            form.VisibleChanged -= modifierAgent_VisibleChanged;

            // MainForm.Instance must exist and its viewport must have a handle by the time an
            // agent form first becomes visible.
            var p = MainForm.Instance.Viewport;

            var screenPoint = p.RectangleToScreen(new Rectangle(new Point(), p.Size));
            int x, y;

            switch (form)
            {
                case Expand _:
                case Widen _:
                case Lengthen _:
                    // These three tools are placed from the left edge of the viewport and the rest
                    // from its right edge, each 6 pixels in. For example, with the viewport's left
                    // edge at 100 on screen, x is 100 + 6 + 132 + 12 = 250.
                    x = screenPoint.Left + 6 + 132 + 12;
                    y = screenPoint.Top + 220;
                    break;
                default:
                    x = screenPoint.Right - form.Width - 6;
                    y = screenPoint.Top + 60;
                    break;
            }

            var point = new Point(x, y);

            form.Location = point;
        }

        public static string GetAgentPresetsFolder(Type type)
        {
            string folder = "modifier_presets/";
            string agentFolder = GetName(type);
            // The full path is the ApplicationData folder, then "modifier_presets", then the
            // agent's serialized name with "_presets" appended. GetAgentTypeFromFolderName removes
            // that suffix again.
            return System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), folder, agentFolder + "_presets");
        }
    }

    /// <summary>
    /// Marks a class that implements IModifierAgent and gives the name under which
    /// it is serialized, along with alternative names that are accepted as well.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ModifierAgentAttribute : Attribute
    {
        public string Name;
        public string[] AlternativeNames;

        public ModifierAgentAttribute(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// ModifierInfo is serializable and user interface friendly.
    /// </summary>
    public class ModifierInfo
    {
        public string AgentSerializedName;
        public string SerializedParams;
        public string Description;
        public bool Enabled;
    }

    /// <summary>
    /// Modifier is the user API behind the modifiers, that is, changes of a work piece
    /// that have remained after user interaction (with the parameters, which can still
    /// be changed and reapplied). They are sometimes called deformations, since they
    /// have alter the intended result, even in the case of cutters.
    /// </summary>
    public class Modifier : IModifierCallback, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public bool Editing { get; private set; }
        public Type AgentType { get; private set; }
        public IModifierStackCallback Owner { get; private set; }
        public string AgentDisplayName { get; private set; }
        public CompressedMesh Result { get; set; }
        /// <summary>
        /// This reads the shared agent's flags, so every Modifier of the same agent type reports
        /// the same flags.
        /// </summary>
        public ModifierFlags Flags => agent.Flags;
        public object ModifierData { get; set; }
        public string AgentSerializedName { get; private set; }
        public string SerializedParams;

        string description;
        public string Description
        {
            get => description;
            set
            {
                description = value;
                NotifyPropertyChanged();
            }
        }

        bool enabled;
        public bool Enabled
        {
            get => enabled;
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    // Changing Enabled discards the cached result, so the modifier must be applied
                    // again before it has a Result.
                    Result = null;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// For maintenance, the ModifierInfo is more convenient, for info extraction
        /// in the UI ModifierParams are more convenient.
        /// </summary>
        /// <returns></returns>
        public ModifierInfo GetInfo()
        {
            var info = new ModifierInfo()
            {
                AgentSerializedName = AgentSerializedName,
                SerializedParams = SerializedParams,
                Description = Description,
                Enabled = Enabled
            };
            return info;
        }

        /// <summary>
        /// Later introduced constructor: We store the parameters in a way that is
        /// more maintainable.
        /// </summary>
        /// <param name="info"></param>
        public Modifier(ModifierInfo info)
        {
            // An unknown serialized name throws here. No owner is set, so workpiece stays null
            // until SetOwner, Apply or BeginEdit is called.
            AgentType = ModifierAgents.GetAgentType(info.AgentSerializedName);
            AgentSerializedName = info.AgentSerializedName;
            AgentDisplayName = ModifierAgents.GetDisplayName(AgentType);
            agent = ModifierAgents.GetAgent(AgentType);
            // Assigning the field rather than the property leaves Result untouched and raises no
            // PropertyChanged. The Description setter below does raise it, but no handler can be
            // attached yet.
            enabled = info.Enabled;
            SerializedParams = info.SerializedParams;
            Description = info.Description;
        }

        public Modifier(IModifierStackCallback owner, Type agentType, string serializedParams)
        {
            SetOwner(owner);
            AgentType = agentType;

            AgentSerializedName = ModifierAgents.GetName(agentType);
            AgentDisplayName = ModifierAgents.GetDisplayName(agentType);

            agent = ModifierAgents.GetAgent(agentType);
            SerializedParams = serializedParams;
            enabled = true;
        }

        public void SetOwner(IModifierStackCallback stack)
        {
            Owner = stack;
            // A null stack clears both Owner and workpiece.
            workpiece = stack?.Piece;
        }


        private void apply()
        {
            // A snapshot of the work piece's current mesh becomes Result. With NoResult set, any
            // earlier Result is kept.
            if (!Flags.Has(ModifierFlags.NoResult))
            {
                Result = new CompressedMesh(workpiece.Mesh, true, true);
            }
        }

        public void ApplyStackless(WorkPiece piece)
        {
            workpiece = piece;
            // The agent is applied without an owner or stored result, on the main form, and the
            // Task it returns is not awaited.
            agent.Apply(MainForm.Instance, this, piece, SerializedParams);
        }

        /// <summary>
        /// Applies the agent with the stored parameters to the work piece of the stack
        /// and stores the result.
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        public async Task Apply(IModifierStackCallback stack)
        {
            SetOwner(stack);

            // The snapshot is taken only after the agent has finished, so Result holds the mesh it
            // produced.
            await agent.Apply(stack.HostForm, this, workpiece, SerializedParams);

            apply();
        }

        public void BeginEdit(IModifierStackCallback stack)
        {
            // Editing stays true until the agent calls back through ConfirmedEdit or CanceledEdit.
            // CancelEdit itself does not clear it.
            if (Editing) throw new InvalidOperationException(nameof(BeginEdit) + " allows no reentrancy.");

            Editing = true;
            SetOwner(stack);

            agent.BeginEdit(stack.HostForm, this, workpiece, SerializedParams);
        }

        /// <summary>
        /// Cancels the edit in the agent.
        /// </summary>
        public void CancelEdit()
        {
            if (!Editing) throw new InvalidOperationException(nameof(CancelEdit) + " may only be called after a corresponding " + nameof(BeginEdit) + ".");

            agent.CancelEdit();
        }

        void IModifierCallback.ConfirmedEdit(string newParams)
        {
            if (!Editing) throw new InvalidOperationException(nameof(CancelEdit) + " may only be called after a corresponding " + nameof(BeginEdit) + ".");

            // Editing is cleared before the owner is notified, so the owner may start a new edit
            // from within its callback. Owner must be non-null at this point.
            Editing = false;
            SerializedParams = newParams;
            apply();
            Owner.ConfirmedEdit(this);
        }

        void IModifierCallback.CanceledEdit()
        {
            if (!Editing) throw new InvalidOperationException(nameof(CancelEdit) + " may only be called after a corresponding " + nameof(BeginEdit) + ".");

            Editing = false;
            Owner.CanceledEdit(this);
        }

        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region OBJECTS

        WorkPiece workpiece;
        IModifierAgent agent;

        #endregion
    }
}
