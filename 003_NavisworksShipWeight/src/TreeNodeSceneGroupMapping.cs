using System.Windows.Forms;
internal class TreeNodeSceneGroupMapping
{
	public TreeNode node;

	public unsafe LcNwcGroup__Handle* sceneGroup;

	public unsafe TreeNodeSceneGroupMapping(TreeNode _node, LcNwcGroup__Handle* _sceneGroup)
	{
		this.node = _node;
		this.sceneGroup = _sceneGroup;
	}
}
