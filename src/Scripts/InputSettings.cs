// The game's input actions, as Unity generates them from the InputSettings.inputactions asset.
using UnityEngine.InputSystem;

/// <summary>
/// Parses Json into one InputActionAsset holding three maps, Player, UI and HiScoreInput, and hands
/// out small struct views over them. Each InputSettings builds its own asset, so enabling a map on
/// one instance leaves another instance's actions untouched. In every Player action that has a
/// gamepad binding, the keyboard or mouse bindings come first and the gamepad ones last. Binding
/// indices depend on that order. Pitch, for example, has upArrow as binding 0, downArrow as 1 and
/// rightStick/y as 2.
/// </summary>
public class InputSettings
{
    // The asset's JSON (Unity's .inputactions format), also the game's project-wide asset;
    // binding ids are fixed: saved control overrides are matched by them.
    public const string Json = @"{
  ""name"": ""InputSettings"",
  ""maps"": [
    {
      ""name"": ""Player"", ""id"": ""7e3eee21-0aaf-45c6-9100-d18066a95d3f"",
      ""actions"": [
        {""name"": ""Pitch"", ""type"": ""Value"", ""id"": ""1c4a7f54-9f71-44bf-8df2-6992c123df79""},
        {""name"": ""PitchMouse"", ""type"": ""Value"", ""id"": ""7e3ccbb2-6a52-4fb9-852c-da2d00e687b5""},
        {""name"": ""Yaw"", ""type"": ""Value"", ""id"": ""9f3c5420-fb56-4c07-a5c4-4c9e632b1a09""},
        {""name"": ""YawMouse"", ""type"": ""Value"", ""id"": ""98652fee-1725-4d7d-ad8e-83f3ed64f583""},
        {""name"": ""Roll"", ""type"": ""Value"", ""id"": ""6a1dfbeb-3733-4fcf-a497-7908934b482e""},
        {""name"": ""MoveZ"", ""type"": ""Value"", ""id"": ""ff171592-def5-4b36-9537-dad4fc557fa6""},
        {""name"": ""MoveX"", ""type"": ""Value"", ""id"": ""1da77911-ffda-46c2-9847-9e49b32d6576""},
        {""name"": ""Jump"", ""type"": ""PassThrough"", ""id"": ""acaab518-1bf1-409c-842f-37b4afc07d70""},
        {""name"": ""Boost"", ""type"": ""PassThrough"", ""id"": ""3cb82ac8-0538-498b-a4a5-389f02927b70""},
        {""name"": ""Fire1"", ""type"": ""PassThrough"", ""id"": ""62aa1477-2520-4cb7-8949-99566d66e026""},
        {""name"": ""Fire2"", ""type"": ""Button"", ""id"": ""47e1f060-5e5c-4e43-b459-c346cb3306a8""},
        {""name"": ""Fire3"", ""type"": ""PassThrough"", ""id"": ""ac56aa12-0a10-4acf-ae77-1039d203a7b2""},
        {""name"": ""Break"", ""type"": ""Button"", ""id"": ""2bfe0acb-86f5-411f-8495-d42a2a23d5f3""}
      ],
      ""bindings"": [
        {""name"": """", ""id"": ""e79ea43b-281c-42d9-91dd-7f1c9d8cdc15"", ""path"": ""<Keyboard>/upArrow"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""Pitch""},
        {""name"": """", ""id"": ""a1e38ba3-39d3-48f5-a5e5-9930e9036a10"", ""path"": ""<Keyboard>/downArrow"", ""interactions"": """", ""processors"": ""Invert"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Pitch""},
        {""name"": """", ""id"": ""8040b6ad-7420-496d-a138-d7dcc2cbe97b"", ""path"": ""<Gamepad>/rightStick/y"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""Pitch""},
        {""name"": """", ""id"": ""2103cee7-218a-4cf8-a16e-42dd5180ef59"", ""path"": ""<Mouse>/delta/y"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""PitchMouse""},
        {""name"": """", ""id"": ""1cc5abcd-746e-4a96-bb34-8f11e24e56f0"", ""path"": ""<Keyboard>/rightArrow"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""Yaw""},
        {""name"": """", ""id"": ""f14aa738-45cd-47bc-ac46-ce63a1328af6"", ""path"": ""<Keyboard>/leftArrow"", ""interactions"": """", ""processors"": ""Invert"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Yaw""},
        {""name"": """", ""id"": ""32a9ef6c-3eb8-4e3a-bcdd-9d70a8443647"", ""path"": ""<Gamepad>/rightStick/x"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""Yaw""},
        {""name"": """", ""id"": ""915529c2-3ecd-45cc-a5da-5cca15d1d58c"", ""path"": ""<Mouse>/delta/x"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""YawMouse""},
        {""name"": """", ""id"": ""497940f8-3d2a-402f-b1d0-afdf592d0f54"", ""path"": ""<Keyboard>/e"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""Roll""},
        {""name"": """", ""id"": ""e7745fdc-c8a4-40a0-af4f-80c567df73aa"", ""path"": ""<Keyboard>/q"", ""interactions"": """", ""processors"": ""Invert"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Roll""},
        {""name"": """", ""id"": ""71e7b9a3-dcc7-4bd7-a34e-f3e99a141ab0"", ""path"": ""<Gamepad>/rightShoulder"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""Roll""},
        {""name"": """", ""id"": ""21e06932-82e3-402b-90e7-ffeebdcfa034"", ""path"": ""<Gamepad>/leftShoulder"", ""interactions"": """", ""processors"": ""Invert"", ""groups"": ""Gamepad"", ""action"": ""Roll""},
        {""name"": """", ""id"": ""8c04c2ae-5bde-4fd3-a8c1-2778e44bffa2"", ""path"": ""<Keyboard>/w"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""MoveZ""},
        {""name"": """", ""id"": ""2fd7d15e-2e8a-444e-9eb7-98cddb37c394"", ""path"": ""<Keyboard>/s"", ""interactions"": """", ""processors"": ""Invert"", ""groups"": ""Keyboard&Mouse"", ""action"": ""MoveZ""},
        {""name"": """", ""id"": ""fa50fe17-bf27-4bc7-9706-e0b19dfbfdd9"", ""path"": ""<Gamepad>/leftStick/y"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""MoveZ""},
        {""name"": """", ""id"": ""bc0cdd45-2e35-478b-9c39-a4aa187428b5"", ""path"": ""<Keyboard>/d"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""MoveX""},
        {""name"": """", ""id"": ""61616cae-b495-4a2f-ba99-ffdd0fc44fa9"", ""path"": ""<Keyboard>/a"", ""interactions"": """", ""processors"": ""Invert"", ""groups"": ""Keyboard&Mouse"", ""action"": ""MoveX""},
        {""name"": """", ""id"": ""0cb5b954-9914-4f44-a48f-31445e86521d"", ""path"": ""<Gamepad>/leftStick/x"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""MoveX""},
        {""name"": """", ""id"": ""455c4538-7aa2-4d4f-bb7a-10452185958f"", ""path"": ""<Keyboard>/space"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""Jump""},
        {""name"": """", ""id"": ""54225f4d-7fa2-44bc-97dd-61ca3a5b5ba7"", ""path"": ""<Gamepad>/buttonSouth"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""Jump""},
        {""name"": """", ""id"": ""54b7e466-eaa8-4409-a3e6-ce0e2f044248"", ""path"": ""<Keyboard>/leftShift"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""Boost""},
        {""name"": """", ""id"": ""ea0d5b0a-4f29-4d10-94e6-ca90a1876a58"", ""path"": ""<Gamepad>/leftTrigger"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""Boost""},
        {""name"": """", ""id"": ""11bb2568-f16c-4006-8459-9fee77dc4f4a"", ""path"": ""<Mouse>/leftButton"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""Fire1""},
        {""name"": """", ""id"": ""89027b16-7161-42c5-a213-6d8865cfab39"", ""path"": ""<Gamepad>/rightTrigger"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""Fire1""},
        {""name"": """", ""id"": ""2125ad04-054a-4b46-8d98-24425be496ee"", ""path"": ""<Mouse>/rightButton"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""Fire2""},
        {""name"": """", ""id"": ""597dec57-4f18-43bd-bf5f-4bc326a4586c"", ""path"": ""<Gamepad>/buttonNorth"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""Fire2""},
        {""name"": """", ""id"": ""c8d52060-cd67-4941-b345-be15fcf3cc5c"", ""path"": ""<Mouse>/middleButton"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""Fire3""},
        {""name"": """", ""id"": ""ed733802-55b7-4a43-a45e-082d4bc3ba79"", ""path"": ""<Gamepad>/buttonWest"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""Fire3""},
        {""name"": """", ""id"": ""39e23735-6d73-4d18-a854-8035ec98fe60"", ""path"": ""<Keyboard>/escape"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""Break""},
        {""name"": """", ""id"": ""2e66b082-79c7-4b47-a6b6-3912017bd4f3"", ""path"": ""<Gamepad>/start"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""Break""}
      ]
    },
    {
      ""name"": ""UI"", ""id"": ""fe4c7557-1da8-4931-9f50-20d4c5526bcd"",
      ""actions"": [
        {""name"": ""Navigate"", ""type"": ""PassThrough"", ""id"": ""406539ef-476b-4553-8fb2-2a5c93ae03d9""},
        {""name"": ""Point"", ""type"": ""PassThrough"", ""id"": ""800bf985-0d21-43a1-bbb3-14bf083a68b2""},
        {""name"": ""ScrollWheel"", ""type"": ""PassThrough"", ""id"": ""53103b2b-7f29-499f-83cb-2a8120d89751""},
        {""name"": ""Cancel"", ""type"": ""Button"", ""id"": ""8b40062a-5c3a-4c36-9c86-c0fea999f538""}
      ],
      ""bindings"": [
        {""name"": """", ""id"": ""97d9477e-0c6b-43fc-a775-d9cc98f171a1"", ""path"": ""<Gamepad>/leftStick"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""Navigate""},
        {""name"": """", ""id"": ""067809ce-7481-4337-8d3e-1b0c9856aedd"", ""path"": ""<Gamepad>/dpad"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""Navigate""},
        {""name"": """", ""id"": ""707be2e9-3b11-4b5d-afec-90721d1fbe43"", ""path"": ""<Mouse>/position"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""Point""},
        {""name"": """", ""id"": ""1953ae2d-a34d-42f1-b3d9-0a5509e9a13a"", ""path"": ""<Mouse>/scroll"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""ScrollWheel""},
        {""name"": """", ""id"": ""8320ec25-4d39-4e21-bbc9-b0737415d599"", ""path"": ""<Keyboard>/escape"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""Cancel""},
        {""name"": """", ""id"": ""f1953883-6af2-4849-88b7-095b7a2a1264"", ""path"": ""<Gamepad>/buttonEast"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""Cancel""}
      ]
    },
    {
      ""name"": ""HiScoreInput"", ""id"": ""131a7bfd-2900-47f7-b41d-d75f56a491a6"",
      ""actions"": [
        {""name"": ""Cancel"", ""type"": ""Button"", ""id"": ""b399b871-7d8d-4d7f-a4c9-19d946fdfc97""},
        {""name"": ""ConfirmName"", ""type"": ""Button"", ""id"": ""16bca9c6-de69-4b4f-90aa-cbb38252200f""}
      ],
      ""bindings"": [
        {""name"": """", ""id"": ""8b7ed436-b888-46ae-b02c-bbe1f21a9957"", ""path"": ""<Keyboard>/backspace"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""Cancel""},
        {""name"": """", ""id"": ""ca45f973-064a-4301-b1fc-a6d20673e96a"", ""path"": ""<Gamepad>/buttonWest"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""Cancel""},
        {""name"": """", ""id"": ""e1d5df08-627e-449b-85e9-a4345f097c91"", ""path"": ""<Keyboard>/enter"", ""interactions"": """", ""processors"": """", ""groups"": ""Keyboard&Mouse"", ""action"": ""ConfirmName""},
        {""name"": """", ""id"": ""942703d0-0d67-4441-a1f6-477918a0b218"", ""path"": ""<Gamepad>/start"", ""interactions"": """", ""processors"": """", ""groups"": ""Gamepad"", ""action"": ""ConfirmName""}
      ]
    }
  ]
}";

    /// <summary>
    /// The parsed asset. Every struct view below reaches its map through it, so the maps it owns
    /// are the ones Enable and Disable switch.
    /// </summary>
    public InputActionAsset asset { get; }

    /// <summary>
    /// The whole JSON is parsed once, here. Axis actions are Value type, so the Input System
    /// follows the most actuated bound control. Bindings with the Invert processor flip their
    /// control's value: holding downArrow gives Pitch -1, holding upArrow gives +1. New bindings
    /// need new ids of their own, since saved overrides are matched by id.
    /// </summary>
    public InputSettings() { asset = InputActionAsset.FromJson(Json); }

    /// <summary>
    /// Every read returns a fresh struct over the same map. Passing true makes FindActionMap throw,
    /// rather than return null, if the JSON no longer has a Player map.
    /// </summary>
    public PlayerActions Player => new PlayerActions(asset.FindActionMap("Player", true));
    /// <summary>
    /// A view over the Player map that names only MoveX, Jump and Boost, though the map holds
    /// thirteen actions; the others stay reachable through asset. MoveX reads d as +1, a through
    /// Invert as -1, and leftStick/x as its own -1..1. Jump and Boost are PassThrough, so every
    /// change of any bound control is reported instead of one chosen control.
    /// </summary>
    public struct PlayerActions
    {
        /// <summary>
        /// Copies of the struct share this reference, and with it the map and its enabled state.
        /// </summary>
        readonly InputActionMap m;
        public PlayerActions(InputActionMap map) { m = map; }
        /// <summary>
        /// Enabling the map enables all of its actions at once.
        /// </summary>
        public void Enable() => m.Enable();
        /// <summary>
        /// Each accessor looks up the action by name on every read, so a misspelt name fails only
        /// when the accessor is used.
        /// </summary>
        public InputAction MoveX => m["MoveX"];
        public InputAction Jump => m["Jump"];
        public InputAction Boost => m["Boost"];
    }

    /// <summary>
    /// Every read returns a fresh view over the same UI map and throws if the map is absent.
    /// </summary>
    public UIActions UI => new UIActions(asset.FindActionMap("UI", true));
    /// <summary>
    /// Navigate is bound only to the gamepad's leftStick and dpad. Point takes mouse position,
    /// ScrollWheel mouse scroll, and Cancel takes escape or buttonEast. Escape also drives Player's
    /// Break, so with both maps enabled one key press reaches both actions. UIActions is the only
    /// view that offers Disable.
    /// </summary>
    public struct UIActions
    {
        readonly InputActionMap m;
        public UIActions(InputActionMap map) { m = map; }
        public void Enable() => m.Enable();
        /// <summary>
        /// Disabling the map stops all four UI actions together.
        /// </summary>
        public void Disable() => m.Disable();
        public InputAction Navigate => m["Navigate"];
        public InputAction Point => m["Point"];
        public InputAction ScrollWheel => m["ScrollWheel"];
        public InputAction Cancel => m["Cancel"];
    }

    /// <summary>
    /// Every read returns a fresh view over the HiScoreInput map and throws if the map is absent.
    /// </summary>
    public HiScoreInputActions HiScoreInput => new HiScoreInputActions(asset.FindActionMap("HiScoreInput", true));
    /// <summary>
    /// Cancel is bound to backspace or the gamepad's buttonWest, and ConfirmName to enter or the
    /// gamepad's start. Both are Button actions, which trigger on a press. buttonWest is also bound
    /// to Fire3 in Player and start to Break, so which of those actions fire depends on which maps
    /// are enabled.
    /// </summary>
    public struct HiScoreInputActions
    {
        readonly InputActionMap m;
        public HiScoreInputActions(InputActionMap map) { m = map; }
        public void Enable() => m.Enable();
        /// <summary>
        /// A different action from UI's Cancel despite the shared name; each view looks names up
        /// only in its own map.
        /// </summary>
        public InputAction Cancel => m["Cancel"];
        public InputAction ConfirmName => m["ConfirmName"];
    }
}
