/// <summary>
/// Pairs a tree view node with the native scene group it was built for. The group pointer is stored
/// as given, and this class neither copies nor releases it.
/// </summary>
internal class TreeNodeSceneGroupMapping
    {
        public System.Windows.Forms.TreeNode node;
        public unsafe LcNwcGroup__Handle* sceneGroup;

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeNodeSceneGroupMapping"/> class.
        /// </summary>
        /// <param name="_node">The _node.</param>
        /// <param name="_sceneGroup">The _scene group.</param>
        public unsafe TreeNodeSceneGroupMapping(System.Windows.Forms.TreeNode _node, LcNwcGroup__Handle* _sceneGroup)
        {
            node = _node;
            sceneGroup = _sceneGroup;
        }
    }
