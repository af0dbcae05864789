-- Rules of the MaxVU Extrusion driver. Every data item runs this script in its own Lua state;
-- SetEnabled and ChangeEnumString act on the item whose DataDefinitions entry names the function.

-- Control.AlarmType, knocked on by Options.Option3: the alarm switches the output 3 relay, so
-- it can be set only when that relay is fitted.
function AlarmType_FollowsOption3()
    local fitted = DM_GetCurrentValue("Options.Option3") ~= 0
    SetEnabled(fitted)
    if fitted then
        ChangeEnumString(0, DM_GetLanguageString("Alarm_Off"))
    else
        ChangeEnumString(0, DM_GetLanguageString("Alarm_Off_NoRelay"))
    end
end
