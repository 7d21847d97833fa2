/*
 * Holds one category's id, name, image and name-image URLs and item count, all fixed at
 * construction, plus two textures that other code sets later; ButtonController reads Cat_id and
 * both textures.
 */
using UnityEngine;
using UnityEngine.UI;

public class CategoryItem
{
    private int cat_id;
    private int cat_count;
    private string cat_name;
    private string cat_name_url;
    private string cat_img;
    /// <summary>
    /// Left null by the constructor and exposed for assignment through Texture1 and TextureName1.
    /// </summary>
    private Texture Texture;
    private Texture TextureName;


    public CategoryItem(int cat_id, string cat_name, string cat_img, string cat_name_url, int cat_count)
    {
        this.cat_id = cat_id;
        this.cat_name = cat_name;
        this.cat_img = cat_img;
        this.cat_name_url = cat_name_url;
        this.cat_count = cat_count;
    }

    public int Cat_id => cat_id;

    public int Cat_count => cat_count;

    public string Cat_name => cat_name;

    public string Cat_name_url => cat_name_url;

    public string Cat_img => cat_img;

    public Texture Texture1
    {
        get => Texture;
        set => Texture = value;
    }

    public Texture TextureName1
    {
        get => TextureName;
        set => TextureName = value;
    }
}
