/*
 * An equippable whose slot the constructor sets to Weapon, with a weapon kind and a vorpal flag.
 */
using UnityEngine;

public class ItemWeapon : ItemEquippable {

    public enum WeaponTypes {
        Sword,
        Axe,
        Spear
    }

    public WeaponTypes _weaponType;
    public bool _vorpal;

    public ItemWeapon() {
        _equipType = EquipType.Weapon;
    }

    public WeaponTypes WeaponType {
        get { return _weaponType; }
    }

    public bool Vorpal {
        get { return _vorpal; }
    }
}
