/*
 * Holds the parts of a reward card (stars, name, icon, value and description labels, animation and
 * multiplier tag), each as an inspector field with a matching property. Init resets the card by
 * hiding the stars, value, description and multiplier tag, leaving the name and icon visible.
 */
using UnityEngine;

public class RewardCardController : MonoBehaviour
{
	public PackedSprite[] _stars = null;
	public PackedSprite[] Stars { get { return _stars; } set { _stars = value; } }
	
	public SpriteText _nameLabel = null;
	public SpriteText NameLabel { get { return _nameLabel; } set { _nameLabel = value; } }
	
	public Transform _rewardIcon = null;
	public Transform RewardIcon { get { return _rewardIcon; } set { _rewardIcon = value; } }
	
	public SpriteText _valueLabel = null;
	public SpriteText ValueLabel { get { return _valueLabel; } set { _valueLabel = value; } }
	
	public SpriteText _descriptionLabel = null;
	public SpriteText DescriptionLabel { get { return _descriptionLabel; } set { _descriptionLabel = value; } }
	
	public Animation _animator = null;
	public Animation Animator { get { return _animator; } set { _animator = value; } }

    public GameObject _multiplierTag = null;
    public GameObject MultiplierTag { get { return _multiplierTag; } set { _multiplierTag = value; } }
	
	public SpriteText _multiplierLabel = null;
	public SpriteText MultiplierLabel { get { return _multiplierLabel; } set { _multiplierLabel = value; } }

    /// <summary>
    /// Every referenced object must be assigned, since each is dereferenced without a null check.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < _stars.Length; ++i )
        {
            _stars[i].gameObject.SetActiveRecursively(false);
        }

        _valueLabel.gameObject.SetActiveRecursively(false);
        _descriptionLabel.gameObject.SetActiveRecursively(false);

        _multiplierTag.SetActiveRecursively(false);
    }
}
