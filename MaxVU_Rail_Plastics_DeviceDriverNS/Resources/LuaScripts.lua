-- Rules of the MaxVU Rail Extrusion driver. Every data item runs this script in its own Lua
-- state; SetEnabled, SetEnumValid and ChangeEnumString act on the item whose DataDefinitions
-- entry names the function.

-- Control.CoolingMedium, knocked on by Options.Option2: cooling needs output 2, and water
-- cooling's short pulses need output 2 to be an SSR driver.
function CoolingMedium_FollowsOption2()
    local output2 = DM_GetCurrentValue("Options.Option2")
    SetEnabled(output2 ~= 0)
    SetEnumValid(1, output2 == 2)
    if output2 == 2 then
        ChangeEnumString(1, DM_GetLanguageString("Cooling_Water"))
    else
        ChangeEnumString(1, DM_GetLanguageString("Cooling_Water_NeedsSSR"))
    end
end
